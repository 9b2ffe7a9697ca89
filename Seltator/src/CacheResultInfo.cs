/*
 * Holds one result row for a material: an integer Id and descriptive strings for material,
 * category, family, type and class. It also holds five doubles (absolute result, result by volume,
 * percent of total and two quintile values), a warning text, a resource id, a mapped material name
 * and a composite flag. It only stores values; none of the figures is computed or checked here, so
 * percentages and quintiles keep whatever scale the caller used.
 */
using System.ComponentModel;

namespace Seltator
{
    public class CacheResultInfo : INotifyPropertyChanged
    {
        int _id;
        string _material;
        string _category;
        string _family;
        string _type;
        string _class;
        double _resultabsolute;
        double _resultbyvolume;
        /// <summary>
        /// Stored as passed; nothing here ties it to ResultAbsolute or limits it to a range.
        /// </summary>
        double _percentoftotal;
        /// <summary>
        /// Both quintile values are doubles rather than integers, so non-whole values are kept.
        /// </summary>
        double _intensityquintile;
        double _absolutesharequintile;
        /// <summary>
        /// May be null or empty; no default is applied.
        /// </summary>
        string _warning;
        string _resourceid;
        string _mappedmaterial;
        bool _composite;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void RaisePropertyChanged(string name)
        {
        }
        #endregion

        /// <summary>
        /// Plain int with no uniqueness check; any numbering comes from the caller.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Material
        {
            get { return _material; }
            set { _material = value; }
        }

        public string Class
        {
            get { return _class; }
            set { _class = value; }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public string Family
        {
            get { return _family; }
            set { _family = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }


        public double ResultAbsolute
        {
            get { return _resultabsolute; }
            set { _resultabsolute = value; }
        }

        public double ResultByVolume
        {
            get { return _resultbyvolume; }
            set { _resultbyvolume = value; }
        }

        public double PercentOfTotal
        {
            get { return _percentoftotal; }
            set { _percentoftotal = value; }
        }

        public double IntensityQuintile
        {
            get { return _intensityquintile; }
            set { _intensityquintile = value; }
        }

        public double AbsoluteShareQuintile
        {
            get { return _absolutesharequintile; }
            set { _absolutesharequintile = value; }
        }

        public string Warning
        {
            get { return _warning; }
            set { _warning = value; }
        }

        public string ResourceId
        {
            get { return _resourceid; }
            set { _resourceid = value; }
        }

        public string MappedMaterial
        {
            get { return _mappedmaterial; }
            set { _mappedmaterial = value; }
        }

        public bool Composite
        {
            get { return _composite; }
            set { _composite = value; }
        }

        /// <summary>
        /// Sole constructor, taking all fifteen values. Parameter names match the properties, so
        /// this. is needed to assign through the setters. Category comes before Family, and Class
        /// is last among the descriptive strings, which differs from the field order, so callers
        /// must follow the parameter list rather than the field layout.
        /// </summary>
        public CacheResultInfo(int Id, string Material, string Category, string Family, string Type, string Class, 
                               double ResultAbsolute, double ResultByVolume, double PercentOfTotal,
                               double IntensityQuintile, double AbsoluteShareQuintile, string Warning, string ResourceId, string MappedMaterial, bool Composite) 
        {
            this.Id = Id;
            this.Material = Material;
            this.Category = Category;
            this.Family = Family;
            this.Type = Type;
            this.Class = Class;
            this.ResultAbsolute = ResultAbsolute;
            this.ResultByVolume = ResultByVolume;
            this.PercentOfTotal = PercentOfTotal;
            this.IntensityQuintile = IntensityQuintile;
            this.AbsoluteShareQuintile = AbsoluteShareQuintile;
            this.Warning = Warning;
            this.ResourceId = ResourceId;
            this.MappedMaterial = MappedMaterial;
            this.Composite = Composite;
        }
    }
}
