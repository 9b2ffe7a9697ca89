/*
 * Holds the quantities gathered for one material entry: descriptive strings (name, family, type,
 * class, category, unit), area, volume and length as doubles, a piece count, a composite flag, a
 * resource id and a mapped material name. Every property is a plain get/set over its own field,
 * with no validation or conversion, so values such as null strings or negative quantities are
 * stored exactly as passed.
 */
using System.ComponentModel;

namespace Seltator
{
    public class CacheMaterialInfo : INotifyPropertyChanged
    {
        string _name;
        string _family;
        string _type;
        string _class;
        string _category;
        string _unit;
        double _area;
        double _volume;
        double _length;
        /// <summary>
        /// The piece count is an int, unlike the double-valued Area, Volume and Length.
        /// </summary>
        int _pcs;
        bool _composite;
        string _resourceid;
        string _mappedmaterial;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void RaisePropertyChanged(string name)
        {
        }
        #endregion

        public string Name
        {
            get { return _name; }
            set { _name = value; }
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

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public double Area
        {
            get { return _area; }
            set { _area = value; }
        }


        public double Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        public double Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public int Pcs
        {
            get { return _pcs; }
            set { _pcs = value; }
        }

        public bool Composite
        {
            get { return _composite; }
            set { _composite = value; }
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

        /// <summary>
        /// This is the only constructor, so every instance needs all thirteen values when it is
        /// created. Parameters share the property names, which is why each assignment uses this. to
        /// reach the property setter rather than the parameter. The assignment order differs from
        /// the parameter order, but no setter depends on another.
        /// </summary>
        public CacheMaterialInfo(string Name, string Family, string Type, string Class, string Category, string Unit, 
                                 double Area, double Volume, double Length, int Pcs, bool Composite, string ResourceId, string MappedMaterial) 
        {
            this.Name = Name;
            this.Class = Class;
            this.Family = Family;
            this.Type = Type;
            this.Category = Category;
            this.Unit = Unit;
            this.Area = Area;
            this.Volume = Volume;
            this.Length = Length;
            this.Pcs = Pcs;
            this.Composite = Composite;
            this.ResourceId = ResourceId;
            this.MappedMaterial = MappedMaterial;
        }
    }
}
