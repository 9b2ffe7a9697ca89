/*
 * Plain set of auto-properties for one calculation result: strings for class, material, status,
 * id, label, warning, unit, type, classification and category, plus doubles for the results,
 * share, quintiles and thickness. IsValidThickness is a separate flag that nothing here derives
 * from Thickness.
 */
namespace Seltator
{
    public class CalculationResult
    {
        public string Class { get; set; }
        public string IFCMaterial { get; set; }
        public string ResultStatus { get; set; }
        public double ResultAbsolute { get; set; }
        public double ResultByVolume { get; set; }
        public string IdData { get; set; }
        public string DataLabel { get; set; }
        public double PercentOfTotal { get; set; }

        public double IntensityQuintile { get; set; }
        public double AbsoluteShareQuintile { get; set; }
        public string Warning { get; set; }

        public double Thickness { get; set; }
        public bool IsValidThickness { get; set; }
        public string Unit { get; set; }
        public string Type { get; set; }

        public string UserClassification { get; set; }

        public string Category { get; set; }

    }
}
