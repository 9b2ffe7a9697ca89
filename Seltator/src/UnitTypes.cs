namespace Seltator
{
    /// <summary>
    /// Unit systems and measures that the exports and the plug-in name.
    /// </summary>
    public enum UnitTypes
    {
        International,
        US_Imperial,
        MM,
        In,
        Mass,
        Volume,
        KilogramPerCubicMeter,
        KilogramPerSquareMeter
    }
}
