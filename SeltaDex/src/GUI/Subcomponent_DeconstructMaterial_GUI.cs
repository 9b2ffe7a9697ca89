/*
 * Takes a Material from the single input and passes five of its properties to five outputs.
 * registerEvaluationUnits creates one unit, gives it an icon, registers it with the manager and
 * then has Setup add the parameters. SolveInstance writes the outputs in the same order that Setup
 * registers them. When the input holds no Material, only a warning text is returned and no output
 * is set.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using SeltaDex.LCA;
using SeltaDex.Properties;
using SeltaDex.UIWidgets;

namespace SeltaDex.GUI
{
    /// <summary>
    /// Subcomponent that splits a material into its LCA profile, geometry, quantity, units and
    /// thickness.
    /// </summary>
    public class Subcomponent_DeconstructMaterial_GUI : SubComponent
    {
        public override string name()
        {
            return "Materials";
        }
        public override string display_name()
        {
            return "Materials";
        }

        public override void registerEvaluationUnits(EvaluationUnitManager mngr)
        {
            EvaluationUnit Unit = new EvaluationUnit(name(), display_name(), "Analyze Materials.", null);

            Unit.Icon = Resources.LCA_DisassembleElement;
            mngr.RegisterUnit(Unit);

            // Setup runs after the unit is registered, and the manager keeps that same object, so
            // the parameters added there still belong to the registered unit.
            Setup(Unit);
        }

        protected void Setup(EvaluationUnit unit)
        {
            unit.RegisterInputParam(new Param_SeltaDex_GUI(), "Material", "Material", "Material for Life Cycle Analysis.", GH_ParamAccess.item);

            unit.RegisterOutputParam(new Param_SeltaDex_GUI(), "LCA Profile", "LCA Profile", "LCA Profile of the Material.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Geometry(), "Base Geometry", "Geometry", "Geometry related to the Material.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Number(), "Quantity", "Quantity", "Quantity attribute of the Material.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Units", "Units", "Units attribute of the Material.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_Number(), "Thickness", "Thickness", "Thickness attribute of the Material.", GH_ParamAccess.item);
        }

        public override void SolveInstance(IGH_DataAccess DA, out string msg, out GH_RuntimeMessageLevel level)
        {
            msg = "";
            // Out parameters must be assigned on every path, so the level is fixed before any
            // return; only the failing case below fills msg.
            level = GH_RuntimeMessageLevel.Warning;

            GH_SeltaDex input = new GH_SeltaDex();
            DA.GetData(0, ref input);
            // The as cast turns any value that is not a Material into null, so the check below
            // covers a wrong type as well as a missing value.
            Material material = input.Value as Material;
            if (material == null)
            {
                msg = "Provide valid Material. ";
                return;
            }

            // Values are written in the order Setup registers the outputs, so reordering them
            // there needs the same change here.
            DA.SetData(0, material.Resource);
            DA.SetData(1, material.GeometryBase);
            DA.SetData(2, material.Quantity);
            DA.SetData(3, material.Units);
            DA.SetData(4, material.Thickness);
        }
    }
}
