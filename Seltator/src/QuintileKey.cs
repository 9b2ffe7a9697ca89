/*
 * Serializable holder with the same descriptive values as CacheKey (category, class, name, type,
 * unit and thickness) plus an extra double named Absolute. Like CacheKey, it only stores values
 * and does not override Equals or GetHashCode, so equal contents do not make equal keys.
 */
using System;

namespace Seltator
{
    [Serializable]
    public class QuintileKey
    {
        string _category;
        string _class;
        string _name;
        string _type;
        string _unit;
        double _thickness;
        double _absolute;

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

        public double Absolute
        {
            get { return _absolute; }
            set { _absolute = value; }
        }

        /// <summary>
        /// Leaves the strings null and both doubles at 0, for creation without arguments.
        /// </summary>
        public QuintileKey() { }

        /// <summary>
        /// Assigns through the properties in parameter order, with Absolute as the last argument.
        /// </summary>
        public QuintileKey(string Category, string Class, string Name, string Type, string Unit, double Thickness, double Absolute) 
        {
            this.Category = Category;
            this.Class = Class;
            this.Name = Name;
            this.Type = Type;
            this.Unit = Unit;
            this.Thickness = Thickness;
            this.Absolute = Absolute;
        }
    }
}
