/*
 * Adds a "Constructions" evaluation unit to a multi-unit component: registerEvaluationUnits
 * creates the unit, registers it with the manager and calls Setup, which declares one Construction
 * input and thirteen outputs. SolveInstance reads the input goo, takes its Value as a Construction
 * and writes the construction's attributes, CO2e results, quintiles and warnings to the outputs by
 * position. The indices used in SolveInstance follow the registration order in Setup, so adding or
 * reordering an output means changing both places. When the input is not a Construction, only a
 * message is returned and no output is set.
 */
using System.Linq;

using SeltaDex.UIWidgets;
using SeltaDex.LCA;
using SeltaDex.Properties;

using Grasshopper.Kernel;
using SeltaDex.Utilities;
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;

namespace SeltaDex.GUI
{
    public class Subcomponent_DeconstructConstruction_GUI : SubComponent
    {
        public override string name()
        {
            return "Constructions";
        }
        public override string display_name()
        {
            return "Constructions";
        }
        public override void registerEvaluationUnits(EvaluationUnitManager mngr)
        {
            // name() and display_name() both give "Constructions", so the unit's internal and
            // shown names are the same.
            EvaluationUnit Unit = new EvaluationUnit(name(), display_name(), "Analyze Constructions.", null);

            Unit.Icon = Resources.LCA_DisassembleElement;
            mngr.RegisterUnit(Unit);

            // Parameters are added to the unit after it has been registered, through the same unit
            // instance.
            Setup(Unit);
        }

        public override void OnComponentLoaded()
        {
        }

        protected void Setup(EvaluationUnit unit)
        {
            unit.RegisterInputParam(new Param_SeltaDex_GUI(), "Construction", "Construction", "Construction for Life Cycle Analysis.", GH_ParamAccess.item);

            unit.RegisterOutputParam(new Param_SeltaDex_GUI(), "LCA Material", "Material", "Materials that make up the LCA Construction.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Geometry(), "Base Geometry", "Geometry", "Geometry related to LCA Construction.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Number(), "Quantity", "Quantity", "Quantity attribute of LCA Construction.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Units", "Units", "Units attribute of LCA Construction.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Class", "Class", "Class attribute of LCA Construction.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Comment", "Comment", "Comment of LCA Construction.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Status", "Status", "Calculation status.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Number(), "Absolute Result", "Abs CO2e", "Absolute Result kg CO2e.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Number(), "Relative Result", "Rel CO2e", "Relative Result CO2e / unit.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Number(), "Result Share", "Share", "Result Share.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Integer(), "Intensity Quintile", "Int Quint", "Intensity Quintile for LCA Construction.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Integer(), "Absolute Share Quintile", "Abs Quint", "Absolute Share Quintile for LCA Construction.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Warnings", "Warnings", "Warnings from LCA Calculation.", GH_ParamAccess.item);
        }

        public override void SolveInstance(IGH_DataAccess DA, out string msg, out GH_RuntimeMessageLevel level)
        {
            msg = "";
            // The level is Warning on every path, so it only takes effect when msg is non-empty,
            // which is the invalid-input case.
            level = GH_RuntimeMessageLevel.Warning;

            GH_SeltaDex input = new GH_SeltaDex();
            DA.GetData(0, ref input);
            // The "as" cast gives null both when Value is null and when it holds another LCA type,
            // such as a profile, and both cases lead to the early return below.
            Construction construction = input.Value as Construction;
            if (construction == null)
            {
                msg = "Provide valid Construction. ";
                return;
            }

            // Index 0 receives the whole Elements collection as a list, and indices 1 to 12 each
            // receive a single value.
            DA.SetDataList(0, construction.Elements);
            DA.SetData(1, construction.GeometryBase);
            DA.SetData(2, construction.ComponentQuantity);
            DA.SetData(3, construction.ComponentUnits);
            DA.SetData(4, construction.Class);
            DA.SetData(5, construction.Comment);
            DA.SetData(6, construction.Status);
            DA.SetData(7, construction.ResultAbsolute);
            DA.SetData(8, construction.ResultByVolume);
            DA.SetData(9, construction.ResultShare);
            // The quintiles are cast to int explicitly so that they match the Param_Integer
            // outputs at indices 10 and 11.
            DA.SetData(10, (int)construction.IntensityQuintile);
            DA.SetData(11, (int)construction.AbsoluteShareQuintile);
            DA.SetData(12, construction.Warnings);
        }
    }
}
