/*
 * Serializable value holder for six fields: four strings describing a material (category, class,
 * name, type), a unit string and a thickness. It has no logic. It does not override Equals or
 * GetHashCode, so two instances with identical values are still different keys in a hash-based
 * collection.
 */
using System;

namespace Seltator
{
    [Serializable]
    public class CacheKey
    {
        string _category;
        string _class;
        string _name;
        string _type;
        string _unit;
        double _thickness;

        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public string Class
        {
            get { return _class; }
            set { _class = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public double Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }

        /// <summary>
        /// Leaves all strings null and Thickness at 0, so the properties can be filled in
        /// afterwards.
        /// </summary>
        public CacheKey() { }

        public CacheKey(string Category, string Class, string Name, string Type, string Unit, double Thickness)
        {
            this.Category = Category;
            this.Class = Class;
            this.Name = Name;
            this.Type = Type;
            this.Unit = Unit;
            this.Thickness = Thickness;
        }
    }
}
