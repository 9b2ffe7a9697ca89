using System.Collections.Generic;

namespace Seltator
{
    /// <summary>
    /// One material row sent for calculation: its names, the unit and quantity in that unit, the
    /// measures in metric and imperial units, and the optional cost, life and solidity values that
    /// add columns to the export.
    /// </summary>
    public class MaterialInfo
    {
        public MaterialInfo(int elementIndex, int componentIndex)
        {
            ElementIndex = elementIndex;
            ComponentIndex = componentIndex;
        }

        public int ElementIndex { get; }
        public int ComponentIndex { get; }

        public string Material { get; set; }
        public string Class { get; set; }
        public string Category { get; set; }
        public string Family { get; set; }
        public string Type { get; set; }
        public string Unit { get; set; }
        public double Quantity { get; set; }
        public double Thickness { get; set; }
        public double ThicknessIn { get; set; }

        public double Length { get; set; }
        public double LengthFt { get; set; }
        public double Area { get; set; }
        public double AreaSqFt { get; set; }
        public double Volume { get; set; }
        public double VolumeCuFt { get; set; }
        public double VolumeCuYd { get; set; }
        public double Mass { get; set; }
        public int Pcs { get; set; }

        public bool Composite { get; set; }
        public bool Structural { get; set; }
        public string ResourceId { get; set; }
        public string Comment { get; set; }
        public string Warning { get; set; }
        public string UserClassification { get; set; }
        public string MaterialGroup { get; set; }

        /// <summary>
        /// A thickness of zero is no thickness, as the results import counts it.
        /// </summary>
        public bool IsValidThickness
        {
            get { return Thickness != 0; }
        }

        public double? UnitCost { get; set; }
        public double? AnnualMaintanceCost { get; set; }
        public double? ServiceLife { get; set; }
        /// <summary>
        /// Share of the volume that is solid, in percent.
        /// </summary>
        public double? Solidity { get; set; }
        public string SpecificationKey { get; set; }
        public double? SpecificationValue { get; set; }

        /// <summary>
        /// Values of the additional properties, keyed by the names given to the export.
        /// </summary>
        public Dictionary<string, string> ExtraInfo { get; set; } = new Dictionary<string, string>();
    }
}
