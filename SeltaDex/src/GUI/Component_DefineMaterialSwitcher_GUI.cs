/*
 * Provides a hidden Grasshopper component that builds an LCA Material from a required LCA Profile
 * and optional geometry, with the unit system picked from a switcher menu. RegisterEvaluationUnits
 * creates two subcomponents, SI and Imperial, which register their units and get this component as
 * their parent. SolveInstance then hands the data access to the subcomponent whose name matches
 * the selected unit and turns the message it returns into a runtime message. The default unit is
 * the first subcomponent, so the list must be filled before that default is read.
 */
using Grasshopper.Kernel;
using SeltaDex.HelperLibraries;
using SeltaDex.LCA;
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaDex.UIWidgets;

namespace SeltaDex.GUI
{
    public class Component_DefineMaterialSwitcher_GUI : GH_SwitcherComponent
    {
        #region properties
        public override string UnitMenuName { get { return "Material Units"; } }
        /// <summary>
        /// Indexes the list filled in RegisterEvaluationUnits; if it is read before that, the empty
        /// list makes the index throw.
        /// </summary>
        protected override string DefaultEvaluationUnit { get { return subcomponents_[0].name(); } }
        #endregion

        #region data fields
        private List<SubComponent> subcomponents_ = new List<SubComponent>();
        #endregion

        #region methods
        public Component_DefineMaterialSwitcher_GUI()
          : base("Define Material", "Material",
              "Defines a Material. Materials are made up of a LCA Profile and a Quantity value, which can be obtained from the 3D model.",
              "SeltaDex", "SeltaDex")
        {
            // hide component just now
            Hidden = true;
        }
        public override IEnumerable<string> Keywords { get { return new string[] { "analyze", "lca" }; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input order fixes indices 0 and 1 for data access: 0 is the profile and 1 the
            // geometry.
            pManager.AddParameter(new Param_SeltaDex_GUI(), "LCA Profile", "LCA Profile", "LCA Profile for Life Cycle Analysis.", GH_ParamAccess.item);
            pManager[0].Optional = false;
            pManager.AddGeometryParameter("Geometry", "Geometry", "Rhino Geometry attached to this building material.", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_SeltaDex_GUI(), "Material", "Material", "LCA Material constructed from rhino geometry.", GH_ParamAccess.item);
        }
        protected override void RegisterEvaluationUnits(UIWidgets.EvaluationUnitManager mngr)
        {
            subcomponents_.Add(new Subcomponent_DefineMaterialSwitcherSI_GUI());
            subcomponents_.Add(new Subcomponent_DefineMaterialSwitcherImperial_GUI());
            // assign subcomponents and register solvers to menu
            foreach (SubComponent subcomponent in subcomponents_)
            {
                subcomponent.registerEvaluationUnits(mngr);
                // Each subcomponent keeps a reference back to this component after registration.
                subcomponent.Parent_Component = this;
            }
        }
        protected override void SolveInstance(IGH_DataAccess DA, UIWidgets.EvaluationUnit unit)
        {
            if (unit != null)
            {
                foreach (SubComponent sc in subcomponents_)
                {
                    // The first subcomponent whose name equals the unit name solves and returns;
                    // no match throws, while a null unit returns without output.
                    if (unit.Name.Equals(sc.name()))
                    {
                        sc.SolveInstance(DA, out string message,
                            out GH_RuntimeMessageLevel runTimeMessageLevel);
                        if (message != "") { AddRuntimeMessage(runTimeMessageLevel, message + "It may cause errors."); }
                        return;
                    }

                }
                throw new Exception("Invalid sub-component");
            }
        }
        #endregion

        #region properties
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// A fixed GUID lets saved Grasshopper definitions find this component again.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4b782477-3c3e-451f-ab12-278f18d6080e");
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
