using Seltator;

namespace SeltaDex.GUI
{
    /// <summary>
    /// Define Material in US imperial units: the profile's units are offered under their imperial
    /// names (those <see cref="LCA.Construction.ToSI"/> converts back), geometry is read in feet
    /// and the thickness is given in inches.
    /// </summary>
    public class Subcomponent_DefineMaterialSwitcherImperial_GUI : Subcomponent_DefineMaterialSwitcherSI_GUI
    {
        public override string name()
        {
            return "Imperial";
        }
        public override string display_name()
        {
            return "Imperial Units";
        }

        protected override string UnitName(string allowedUnit)
        {
            switch (allowedUnit)
            {
                case "kg": return "lbs";
                case "ton": return "US ton";
                case "m": return "ft";
                case "m2": return "sq ft";
                case "m3": return "cu ft";
                case "mm": return "in";
                default: return allowedUnit;
            }
        }
        protected override string AreaUnit { get { return "sq ft"; } }
        protected override string VolumeUnit { get { return "cu ft"; } }
        protected override string ThicknessName { get { return "Thickness [in]"; } }
        protected override double ThicknessToLength { get { return 1.0 / 12.0; } }
        protected override UnitTypes MaterialUnitTypes { get { return UnitTypes.US_Imperial; } }
    }
}
