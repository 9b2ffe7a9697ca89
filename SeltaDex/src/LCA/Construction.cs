/*
 * Groups copies of materials into one construction with a geometry, a component quantity and unit,
 * a unit system and a set of LCA result fields. The list constructor copies each Material and
 * takes the shared fields from the first one. The copy constructor copies the elements again but
 * keeps the source's Id. ClearResults resets the result fields together, and ToSI rewrites each
 * element's quantity and unit from imperial to metric in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Seltator;

namespace SeltaDex.LCA
{
    [Serializable]
    public class Construction : ISeltaDex
    {
        /// <summary>
        /// Id has no setter, so a constructor is the only place it can be assigned; this one gives
        /// a fresh Guid.
        /// </summary>
        public Construction()
        {
            this.Id = Guid.NewGuid();
        }
        /// <summary>
        /// Takes geometry, quantity, units and unit system from the first element, so an empty list
        /// throws ArgumentOutOfRangeException at elements[0].
        /// </summary>
        public Construction(List<Material> elements) : this()
        {
            // Elements are rebuilt through Material's copy constructor, so later changes to the
            // caller's materials do not reach them; GeometryBase below is still the first
            // element's own object.
            this.Elements = elements.Select(x => new Material(x)).ToList();
            this.GeometryBase = elements[0].GeometryBase;
            this.ComponentQuantity = elements[0].Quantity;
            this.ComponentUnits = elements[0].Units;
            // Only these two unit systems are carried over; any other value leaves UnitTypes at
            // its default.
            if (elements[0].UnitTypes == UnitTypes.International)
            {
                this.UnitTypes = UnitTypes.International;
            }
            else if (elements[0].UnitTypes == UnitTypes.US_Imperial)
            {
                this.UnitTypes = UnitTypes.US_Imperial;
            }
        }
        

        /// <summary>
        /// Skips this(), so the copy keeps the source's Id instead of getting a new one.
        /// </summary>
        public Construction(Construction other)
        {
            this.Elements = other.Elements.Select(x => new Material(x)).ToList();
            
            this.Id = other.Id;
            this.GeometryBase = other.GeometryBase;
            this.Class = other.Class;
            this.Comment = other.Comment;
            this.Status = other.Status;
            this.ResultAbsolute = other.ResultAbsolute;
            this.ResultByVolume = other.ResultByVolume;
            this.ResultShare = other.ResultShare;
            this.IntensityQuintile = other.IntensityQuintile;
            this.AbsoluteShareQuintile = other.AbsoluteShareQuintile;
            this.Warnings = other.Warnings;
            this.Index = other.Index;
            this.ComponentQuantity = other.ComponentQuantity;
            this.ComponentUnits = other.ComponentUnits;
            this.UnitTypes = other.UnitTypes;
        }

        public List<Material> Elements { get; set; }
        public IGH_GeometricGoo GeometryBaseOLD { get; set; }
        public GeometryBase GeometryBase { get; set; }
        public string Class { get; set; }
        public string Comment { get; set; }

        public string Status { get; set; }
        public double ResultAbsolute { get; set; }
        public double ResultByVolume { get; set; }
        public double ResultShare { get; set; }
        public double IntensityQuintile { get; set; }
        public double AbsoluteShareQuintile { get; set; }
        public string Warnings { get; set; }
        public UnitTypes UnitTypes { get; set; }
        public int Index { get; set; }
        public Guid Id { get; }
        public string ComponentUnits { get; set; }
        public double ComponentQuantity { get; set; }

        /// <summary>
        /// Reads only the first element, so it needs a non-empty Elements list whose first Resource
        /// is set.
        /// </summary>
        public override string ToString()
        {
        return "Construction \nLCA Profile: " + this.Elements[0].Resource.FullName
                + "\nClass: " + this.Class
                + "\nQuantity: " + this.Elements[0].Quantity.ToString()
                    + "\nUnits: " + this.Elements[0].Units
                + "\n";
        }

        public void ClearResults()
        {
            Status = "";
            ResultAbsolute = 0;
            ResultByVolume = 0;
            ResultShare = 0;
            IntensityQuintile = 0;
            AbsoluteShareQuintile = 0;
            Warnings = "";
        }
        
        /// <summary>
        /// Converts to International Standard (SI) units (e.g. feet -> meters)
        /// </summary>
        public void ToSI()
        {
            // Unit strings are matched exactly, so unknown or differently written units stay as
            // they are. A second call changes nothing, because converted units no longer match.
            // ComponentQuantity and ComponentUnits are left unconverted.
            foreach (var element in this.Elements)
            {
                if (element.Units == "lbs")
                {
                    element.Quantity = element.Quantity * 0.453592; //pounds to kg
                    element.Units = "kg";
                }
                else if (element.Units == "US ton")
                {
                    element.Quantity = element.Quantity * 0.907185; //US short ton to  tonne/metric ton
                    element.Units = "ton";
                }
                else if (element.Units == "ft")
                {
                    // For example, 10 ft becomes 10 × 0.3048 = 3.048 m.
                    element.Quantity = element.Quantity * 0.3048; //feet to meters
                    element.Units = "m";
                }
                else if (element.Units == "sq ft")
                {
                    element.Quantity = element.Quantity * 0.092903; //sq-ft to m2
                    element.Units = "m2";
                }
                else if (element.Units == "cu ft")
                {
                    element.Quantity = element.Quantity * 0.0283168; //cu-ft to m3
                    element.Units = "m3";
                }
                else if (element.Units == "in")
                {
                    // Inches go to millimetres, not metres: 2 in becomes 50.8 mm.
                    element.Quantity = element.Quantity * 25.4; //inches to mm (international standard)
                    element.Units = "mm";
                }
            }
        }
    }
}
