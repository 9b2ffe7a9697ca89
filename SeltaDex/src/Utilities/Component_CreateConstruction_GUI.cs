/*
 * A Grasshopper component that wraps each incoming material, or all of them together, into
 * Construction objects tagged with a building class and a comment. The class comes either from a
 * dropdown filled from ResourceCollection.Classes or from an extra "Set Class" text input
 * registered by the evaluation unit. While that input has data the dropdown is emptied; once the
 * input is gone the dropdown is refilled and its earlier selection restored through
 * _menuLastValue. Changing the dropdown expires the solution so SolveInstance runs again.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using SeltaDex.GUI;
using SeltaDex.LCA;
using SeltaDex.UIWidgets;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static SeltaDex.UIWidgets.MenuDropDown;

namespace SeltaDex.Utilities
{
    public class Component_CreateConstruction_GUI : GH_SwitcherComponent
    {
        /// <summary>
        /// Items hold each class name as both name and value; SolveInstance takes the selected
        /// item's name as the class.
        /// </summary>
        private MenuDropDown _classDrop;
        /// <summary>
        /// Dropdown index saved while the manual class input overrides the menu; 0 means nothing is
        /// saved, so a saved first item is left to populateDropDownMenu's own selection.
        /// </summary>
        private int _menuLastValue;
        /// <summary>
        /// Caps the rows shown at once; the 22 classes from ResourceCollection.GenerateClasses are
        /// more than this, so the dropdown scrolls.
        /// </summary>
        private int _maxVisibleItemCount = 10;

        public Component_CreateConstruction_GUI()
          : base("Create Construction", "Construction",
              "Creates a Contruction for the LCA. Constructions are the input of the LCA and they might have multiple different Materials.",
              "SeltaDex", "SeltaDex")
        {
        }

        // Inputs
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_SeltaDex_GUI(), "Material", "Material", "Material for Life Cycle Analysis.", GH_ParamAccess.list);
            pManager[0].Optional = true;

            pManager.AddTextParameter("Comment", "Comment", "Assign a comment to the LCA Component.", GH_ParamAccess.item);
            pManager[1].Optional = true;

            // When left unconnected, group stays false in SolveInstance and each material becomes
            // its own construction.
            pManager.AddBooleanParameter("Group Materials", "Group", "Group Materials into a single Construction.", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }

        //Outputs
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_SeltaDex_GUI(), "Construction", "Cons", "Construction for Life Cycle Analysis.", GH_ParamAccess.list);
        }

        protected override void RegisterEvaluationUnits(EvaluationUnitManager mngr)
        {
            var unit = new EvaluationUnit("Class", "Class", " name for building class.", null);
            mngr.RegisterUnit(unit);

            //Class
            var classMenu = new GH_ExtendableMenu(0, "class");
            classMenu.Name = "Class";  // Title in the Context menu
            classMenu.Header = "Class."; // Tool tip
            classMenu.Expand();

            var panel = new MenuPanel(0, "Class");
            panel.ShowToolTip = true;
            panel.Desciption = "Select Class.";


            panel.Name = "Class";  // Title in the Context menu

            // The ValueChanged handler below routes every menu change to setModelProps, which
            // recomputes the component.
            _classDrop = new MenuDropDown(0, $"dropdown1", "data domains");
            _classDrop.ValueChanged += _loadDrop__valueChanged;
            _classDrop.Header = $@"Select Class." + "\n";
            _classDrop.ShowToolTip = false;
            _classDrop.Name = "Class";  // Title in the Context menu

            panel.AddControl(_classDrop);
            classMenu.AddControl(panel);
            unit.AddMenu(classMenu);

            //Speciffic Class
            var explMenu = new GH_ExtendableMenu(1, "Expl");
            explMenu.Name = "Explicit Class";  // Title in the Context menu
            explMenu.Header = "Explicit Class."; // Tool tip
            explMenu.Expand();

            // This input is registered after the three from RegisterInputParams, so SolveInstance
            // reads it as index 3.
            unit.RegisterInputParam(new Param_String(), "Set Class", "Class", "Set building class manually.", GH_ParamAccess.item);
            unit.Inputs[0].Parameter.Optional = true;

            explMenu.RegisterInputPlug(unit.Inputs[0]);

            unit.AddMenu(explMenu);
        }

        protected override void OnComponentLoaded()
        {
        }

        protected override void OnComponentReset(GH_ExtendableComponentAttributes attr)
        {
        }

        private void _loadDrop__valueChanged(object sender, EventArgs e)
        {
            setModelProps();
        }

        protected void setModelProps()
        {
            // Passing true re-runs the solution right away, so the newly chosen class reaches the
            // output.
            ExpireSolution(true);
        }

        private void populateDropDownMenu()
        {

            // Clearing first keeps repeated calls from duplicating entries.
            _classDrop.Clear();
            // Touching ResourceCollection triggers its static loading on first use; Classes is
            // null when that loading failed, and the dropdown then stays empty.
            if (ResourceCollection.Classes != null)
            {
                //populate drop down
                for (int i = 0; i < ResourceCollection.Classes.Count; i++)
                {
                    _classDrop.AddItem(ResourceCollection.Classes[i], ResourceCollection.Classes[i]);

                }

                if (_classDrop.Items.Count > 0)
                {
                    //get selected
                    var items = _classDrop.Items.Select(x => x.name).ToList();
                    // Reselects the previously chosen class by its exact text.
                    int def_index = items.IndexOf(_classDrop.LastValidText);
                    _classDrop.Value = def_index;
                }
            }
            // Shows at most ten rows, fewer when the list is shorter.
            _classDrop.VisibleItemCount = Math.Min(_maxVisibleItemCount, _classDrop.Items.Count);

        }

        protected override void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit)
        {
            // Check setting class
            string class_ = "";
            // True when the manual "Set Class" input has data, which then overrides the dropdown.
            var class_state = DA.GetData<string>(3, ref class_);
            if (class_state)
            {
                // Only the first run with manual input stores the index, so later runs while the
                // input stays connected do not overwrite it with the value of the cleared menu.
                if (_menuLastValue == 0)
                {
                    _menuLastValue = _classDrop.Value;
                }
                // An empty menu hides the choice and marks that it must be rebuilt, which the else
                // branch detects through Items.Count == 0.
                _classDrop.Clear();
            }
            else
            {
                //If the clean menu version is genereated.
                if (_classDrop.Items.Count == 0)
                {
                    this.populateDropDownMenu();

                    // Restores the index saved before the manual input took over; resetting it to
                    // 0 afterwards makes the restore happen only once.
                    if (_menuLastValue != 0)
                    {
                        _classDrop.Value = _menuLastValue;
                    }
                    class_ = _classDrop.Items[_classDrop.Value].name;

                    _menuLastValue = 0;

                }
                else
                {

                    if (_menuLastValue != 0)
                    {
                        _classDrop.Value = _menuLastValue;
                    }

                    class_ = _classDrop.Items[_classDrop.Value].name;

                    _menuLastValue = 0;

                }
            }

            // Read values
            bool group = false;
            string comment = "";

            // Check and assign material
            var materials_check_list = new List<GH_SeltaDex>();
            var materials = new List<Material>();
            // Data must be present, hold at least one item and contain no null item; otherwise the
            // component warns and outputs nothing.
            if (DA.GetDataList<GH_SeltaDex>(0, materials_check_list) && materials_check_list.Count > 0 && !materials_check_list.Any(x => x == null))
            {
                // Each value is cast to Material and passed to the Material constructor, so every
                // construction gets Material objects built from the inputs rather than the input
                // objects themselves.
                materials = materials_check_list.Select(x => new Material((Material)x.Value)).ToList();
                // Mixing mass-based and volume-based materials stops the solve with a warning,
                // whether or not grouping is on.
                if (materials.Any(x => x.UnitTypes == Seltator.UnitTypes.Mass) && materials.Any(x => x.UnitTypes == Seltator.UnitTypes.Volume))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide Materials with consistent units.");
                    return;
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide valid Materials.");
                return;
            }
            // Both inputs are optional, so these reads may fail and leave the empty string and
            // false set above.
            DA.GetData<string>(1, ref comment);
            DA.GetData<bool>(2, ref group);

            // Assign values
            var constructions = new List<Construction>();
            // Grouped: one construction holding every material; otherwise one single-material
            // construction per input, e.g. three materials give three constructions sharing the
            // same class and comment.
            if (group)
            {
                constructions.Add(new Construction(materials) { Class = class_, Comment = comment });
            }
            else
            {
                foreach (var material in materials)
                {
                    constructions.Add(new Construction(new List<Material>() { material }) { Class = class_, Comment = comment });
                }
            }

            // Output values
            DA.SetDataList(0, constructions);
        }
        protected override Bitmap Icon => Properties.Resources.CreateConstruction;
        public override Guid ComponentGuid => new Guid("fadf4851-2800-4e43-bd96-b2a3d399e63b");
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override string HtmlHelp_Source()
        {
            var Formatter = new Grasshopper.GUI.HTML.GH_HtmlFormatter(this);
            Formatter.Title = Name;
            // The help page's description is followed by a link target taken from Server.HelpURL.
            Formatter.Description = @"<p>" + Description + @"<br><br><br><b>More information in Customer Support Center:</b></p>";
            Formatter.WebPageURI = Server.HelpURL;
            return Formatter.HtmlFormat();
        }
    }
}
