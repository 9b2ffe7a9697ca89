using System.Collections.Generic;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// Collects the evaluation units a switcher component registers, in order.
    /// </summary>
    public class EvaluationUnitManager
    {
        public List<EvaluationUnit> Units { get; } = new List<EvaluationUnit>();

        public void RegisterUnit(EvaluationUnit unit)
        {
            Units.Add(unit);
        }
    }
}
