/*
 * Pairs one LCA profile with a quantity, unit, thickness, unit system and geometry; Construction
 * holds a list of these and converts their quantities and units in ToSI.
 */
using System;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Seltator;

namespace SeltaDex.LCA
{
    [Serializable]
    public class Material : ISeltaDex
    {
        public Material()
        {

        }
        /// <summary>
        /// Copies the profile through LCAProfile's copy constructor, so a null Resource throws
        /// here; GeometryBase stays the same object.
        /// </summary>
        public Material(Material other)
        {
            this.GeometryBase = other.GeometryBase;
            this.Resource = new LCAProfile(other.Resource);
            this.Quantity = other.Quantity;
            this.Thickness = other.Thickness;
            this.Units = other.Units;
            this.UnitTypes = other.UnitTypes;
        }
        /// <summary>
        /// Stores the given profile itself, not a copy, and starts with zero quantity and thickness
        /// and empty units.
        /// </summary>
        public Material( LCAProfile resource)
        {
            this.Resource = resource;
            this.Quantity = 0;
            this.Thickness = 0;
            this.Units = "";
        }
        public IGH_GeometricGoo GeometryBaseOLD { get; set; }
        public GeometryBase GeometryBase { get; set; }
        public LCAProfile Resource { get; set; }
        public double Quantity { get; set; }
        public double Thickness { get; set; }
        public string Units { get; set; }

        public UnitTypes UnitTypes { get; set; }

        public override string ToString()
        {
            return "Material \nLCA Profile: " +  this.Resource.FullName
                + "\nQuantity: " +  this.Quantity.ToString()
                    + "\nUnits: " + this.Units                
                + "\nThickness: " + this.Thickness.ToString();
        }
    }
}
