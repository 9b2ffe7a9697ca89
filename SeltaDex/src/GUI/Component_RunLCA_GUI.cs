/*
 * Runs the life cycle analysis in Grasshopper: it reads constructions from a tree input, computes
 * CO2e either locally or through the SeltaDex web service, and outputs the constructions together
 * with the building total. One evaluation unit adds three more inputs after the three base ones,
 * and they are read as indices 3 to 5: run in cloud, gross area and update database. SolveInstance
 * checks them in a fixed order. Login comes first and replaces the whole run; then come the
 * optional material update, the run flag, input validation and finally the local or web
 * calculation. Warnings gathered by the calculation are reported one by one before the outputs are
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using SeltaDex.LCA;
using System.ComponentModel;
using SeltaDex.HelperLibraries;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using SeltaDex.Utilities;
using SeltaDex.UIWidgets;
using SeltaDex.Properties;

namespace SeltaDex.GUI
{
    public class Component_RunLCA_GUI : GH_SwitcherComponent
    {
        #region constructors & 
        public Component_RunLCA_GUI()
          : base("Run LCA", "LCA",
              "Runs the LCA and CO2e values are assigned to provided Constructions.",
              "SeltaDex", "SeltaDex")
        { }
        /// <summary>
        /// The three base inputs take indices 0 to 2 (constructions, run, login). All are optional,
        /// so the component can report its own warnings instead of Grasshopper's missing-input
        /// error.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_SeltaDex_GUI(), "Construction", "Construction", "Components for Life Cycle Analysis.", GH_ParamAccess.tree);
            pManager[0].Optional = true;
            pManager.AddBooleanParameter("Run LCA", "Run", "Run Life Cycle Analysis with SeltaDex.", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddBooleanParameter("Login", "Login", "Log in to the SeltaDex server.", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_SeltaDex_GUI(), "Construction", "Construction", "Constructions with results from Life Cycle Analysis.", GH_ParamAccess.list);
            pManager.AddNumberParameter("kg CO2e", "CO2e", "Total amount of CO2e of complete building for lifecycle stage A1-A3", GH_ParamAccess.item);

        }
        /// <summary>
        /// Registers a single unit with two extendable menus: the first holds the cloud flag and
        /// gross area (unit inputs 0 and 1), the second holds the update flag (unit input 2).
        /// SolveInstance relies on this registration order when it reads indices 3, 4 and 5.
        /// </summary>
        protected override void RegisterEvaluationUnits(EvaluationUnitManager mngr)
        {
            // define a submenu
            EvaluationUnit runCloudUnit = new EvaluationUnit("LCA in Cloud", "Cloud", "Run LCA on the Web of SeltaDex.");

            mngr.RegisterUnit(runCloudUnit);

            // componentType as an extenable menu widget
            GH_ExtendableMenu runCloudMenu = new GH_ExtendableMenu(0, "Web");
            runCloudMenu.Name = "Run LCA in Cloud";
            runCloudMenu.Header = "Run LCA in Cloud";

            //Construct the menu and flags
            runCloudMenu.Expand();

            runCloudUnit.RegisterInputParam(new Param_Boolean(), "Run in Cloud", "Run in Cloud", "Run LCA on the Web of SeltaDex.", GH_ParamAccess.item);
            runCloudUnit.Inputs[0].Parameter.Optional = true;
            runCloudUnit.RegisterInputParam(new Param_Number(), "Gross Area", "Gross Area", "Building gross area [m²].", GH_ParamAccess.item);
            runCloudUnit.Inputs[1].Parameter.Optional = true;
            runCloudMenu.RegisterInputPlug(runCloudUnit.Inputs[0]);
            runCloudMenu.RegisterInputPlug(runCloudUnit.Inputs[1]);

            runCloudUnit.AddMenu(runCloudMenu);

            //NEW Update button
            GH_ExtendableMenu updateMenu = new GH_ExtendableMenu(1, "Update Database");

            updateMenu.Name = "Update Database";
            updateMenu.Header = "Update";

            //Construct the menu and flags
            updateMenu.Expand();

            // The update flag defaults to false, so an unconnected plug does not trigger a
            // database update.
            runCloudUnit.RegisterInputParam(new Param_Boolean(), "Update Database", "Update",
                "Update to the current database after logging in.", GH_ParamAccess.item, new Grasshopper.Kernel.Types.GH_Boolean(false));

            runCloudUnit.Inputs[2].Parameter.Optional = true;

            updateMenu.RegisterInputPlug(runCloudUnit.Inputs[2]);

            runCloudUnit.AddMenu(updateMenu);

        }
        #endregion
        #region event handlers

        void _webCheck__valueChanged(object sender, EventArgs e)
        {
            // enforce resolving
            ExpireSolution(true);
        }

        #endregion
        #region methods
        protected override void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit)
        {
            List<string> warnings = new List<string>();
            // first, check if we must log in

            bool login = false;
            DA.GetData<bool>(2, ref login);
            // A true login input only starts the login and ends the solve, so no update,
            // calculation or outputs happen in that pass.
            if (login)
            {
                //Login.
                Utilities.Server.EtoLogin(this);
            }
            else
            {
                // if defined in runLCA component, try and update materials now that you are logged in
                bool updateMat = false;
                // Index 5 is the unit's update flag; the update runs before the run check, so it
                // also happens when Run is false.
                DA.GetData<bool>(5, ref updateMat);
                if (updateMat)
                {
                    string message = "";
                    ResourceCollection.UpdateMaterials(ref message, true);
                    // A failed update is reported and the solve goes on with the database as it is.
                    if (message != "")
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, message);
                    }
                }

                bool run = false;
                DA.GetData<bool>(1, ref run);
                // Without a true Run input the solve stops with its outputs left unset.
                if (!run)
                {
                    //warning message! add component for running lca!
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Start calculation to get results");
                    return;
                }

                // get inputs
                GH_Structure<GH_SeltaDex> tree;
                // get a list of constructions
                List<Construction> constructions = new List<Construction>();
                if (DA.GetDataTree<GH_SeltaDex>(0, out tree) && !tree.Any(x => x == null)) //added check for nulls to address issue with having conditional statements that keep a param from being populated
                {
                    // Flattens every branch into one list, building a new Construction from each
                    // item's value; an item whose value is not a Construction makes the cast
                    // throw.
                    constructions = tree.Select(x => new Construction((Construction)x.Value)).ToList();
                    // Mixing per-volume and per-area units is refused: for example, one
                    // construction in kg/m³ and another in kg/m² stops the solve with a warning,
                    // while a set that is all kg/m³ passes.
                    if (constructions.Any(x => x.UnitTypes == Seltator.UnitTypes.KilogramPerCubicMeter) && constructions.Any(x => x.UnitTypes == Seltator.UnitTypes.KilogramPerSquareMeter))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide Materials with consistent units.");
                        return;
                    }
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide valid Constructions.");
                    return;
                }

                double CO2Results = 0;
                //  in cloud
                bool webCheck = false;
                // Index 3 selects the calculation; both paths may change the constructions through
                // ref and append to the shared warnings list.
                DA.GetData<bool>(3, ref webCheck);
                if (!webCheck)
                {
                    CO2Results = Component_RunLCA.GetCO2Results(ref constructions, ref warnings);
                }
                else
                {
                    double totalGFA = 0;
                    // Gross area stays 0 when the input is empty, and that 0 is passed on to the
                    // web calculation.
                    DA.GetData<double>(4, ref totalGFA);
                    CO2Results = Component_RunLCA.GetCO2ResultsFromWeb(ref constructions, totalGFA, ref warnings);
                }

                //check for warnings/errors
                if (warnings.Count > 0)
                {
                    // Each warning becomes a separate runtime message rather than one joined text.
                    foreach (string warning in warnings)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, warning);
                    }
                }

                // assign outputs
                DA.SetDataList(0, constructions);
                // Output 0 is the updated construction list, and output 1 is the total returned by
                // whichever calculation ran.
                DA.SetData(1, CO2Results);
            }

        }
        #endregion

        #region properties
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override Bitmap Icon => Resources.RunLCA;
        public override Guid ComponentGuid => new Guid("aeb1da8f-17cc-4389-b3fc-036002794b07");
        /// <summary>
        /// Builds the help page from the component's name and description and links it to the
        /// server's help address.
        /// </summary>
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
