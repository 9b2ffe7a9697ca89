/*
 * Provides a hidden Grasshopper component that analyzes LCA objects by handing the work to one of
 * three subcomponents, chosen from a switcher menu: construction, material or LCA profile.
 * RegisterEvaluationUnits fills the subcomponent list and lets each subcomponent register its own
 * evaluation units. The default unit and SolveInstance both read that list, so they rely on it
 * being filled first. The component declares no inputs or outputs of its own, leaving the
 * parameters to the evaluation units.
 */
using Grasshopper.Kernel;
using SeltaDex.HelperLibraries;
using SeltaDex.LCA;
using System;
using System.Collections.Generic;
using SeltaDex.UIWidgets;

namespace SeltaDex.GUI
{
    public class Component_DeconstructLCA_GUI : GH_SwitcherComponent
    {
        #region properties
        public override string UnitMenuName { get { return "Type of Component"; } }
        /// <summary>
        /// Takes the first registered subcomponent's name, so it depends on RegisterEvaluationUnits
        /// having run; on an empty list the index throws.
        /// </summary>
        protected override string DefaultEvaluationUnit { get { return subcomponents_[0].name(); } }
        #endregion

        #region data fields
        private List<SubComponent> subcomponents_ = new List<SubComponent>();
        #endregion

        #region methods
        public Component_DeconstructLCA_GUI()
          : base("Analyze LCA", "Analyze",
              "Analyzes the properties of LCA objects.",
              "SeltaDex", "SeltaDex")
        {
            // hide component just now
            Hidden = true;
        }
        public override IEnumerable<string> Keywords { get { return new string[] { "analyze", "lca" }; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

        }
        protected override void RegisterEvaluationUnits(EvaluationUnitManager mngr)
        {
            // List order decides which subcomponent becomes the default unit.
            subcomponents_.Add(new Subcomponent_DeconstructConstruction_GUI());
            subcomponents_.Add(new Subcomponent_DeconstructMaterial_GUI());
            subcomponents_.Add(new Subcomponent_DeconstructLCAProfile_GUI());
            // assign subcomponents and register solvers to menu
            foreach (SubComponent subcomponent in subcomponents_)
            {
                subcomponent.registerEvaluationUnits(mngr);
            }
        }
        protected override void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit)
        {
            if (unit != null)
            {
                foreach (SubComponent sc in subcomponents_)
                {
                    // Units are matched to subcomponents by name alone, and the first subcomponent
                    // whose name equals the selected unit's name handles the solve; a null unit
                    // leaves the solve doing nothing.
                    if (unit.Name.Equals(sc.name()))
                    {
                        sc.SolveInstance(DA, out string message,
                            out GH_RuntimeMessageLevel runTimeMessageLevel);
                        // A non-empty message is raised at the level the subcomponent chose, with
                        // a fixed suffix appended.
                        if (message != "") { AddRuntimeMessage(runTimeMessageLevel, message + "It may cause errors."); }
                        return;
                    }

                }
                throw new Exception("Invalid sub-component");
            }
        }
        #endregion

        #region properties
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid => new Guid("9d19394d-c81e-4dd9-a47f-3d56352bdf6c");
        protected override string HtmlHelp_Source()
        {
            Grasshopper.GUI.HTML.GH_HtmlFormatter htmlFormatter = new Grasshopper.GUI.HTML.GH_HtmlFormatter(this);
            htmlFormatter.Title = Name;
            htmlFormatter.Description = "<p>" + Description + "<br><br><br><b>More information in Customer Support Center:</b></p>";
            htmlFormatter.WebPageURI = Utilities.Server.HelpURL;
            return htmlFormatter.HtmlFormat();
        }
        #endregion
    }
}
