/*
 * Grasshopper component that lets the user pick one LCA profile from a database list narrowed by
 * five filter dropdowns, a systems-and-assemblies checkbox and an optional search string. On the
 * first solve, the filter dropdowns are filled from the ResourceCollection dictionaries. On every
 * solve, the selected filter keys and the search text are passed to
 * Component_LCAProfile.FilterResources, the profile dropdown is refilled from the result, and the
 * profile matching the dropdown's index is output. Each dropdown and checkbox handler calls
 * setModelProps, which expires the solution so SolveInstance runs again. The shared field flag
 * decides whether earlier selections are restored or replaced by defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Newtonsoft.Json;

using SeltaDex;
using SeltaDex.Utilities;
using SeltaDex.HelperLibraries;
using SeltaDex.UIWidgets;
using SeltaDex.LCA;

namespace SeltaDex.GUI
{
    [Serializable]
    public class Component_SelectLCAProfile_GUI : GH_SwitcherComponent
    {
        #region variables
        /// <summary>
        /// Maximum label length in every dropdown; a 25-character name is shown as its first 20
        /// characters, while the item keeps the full text.
        /// </summary>
        int _maxMenuItemLength = 20;

        #region UI variables
        // UI components
        private MenuDropDown _lcaDrop0;
        private MenuDropDown _lcaDrop1;
        private MenuDropDown _lcaDrop2;
        private MenuDropDown _lcaDrop3;
        private MenuDropDown _lcaDrop4;
        private MenuDropDown _lcaDrop5;
        private MenuCheckBox _checkSystemsAndAssemblies;
        private bool _systems_assemblies;
        #endregion variables
        /// <summary>
        /// One list per filter dropdown, holding dictionary keys in the same order as that
        /// dropdown's items, with "ALL" at index 0, so a dropdown's Value indexes straight into it.
        /// </summary>
        List<List<string>> _resourceNames;
        List<Dictionary<string, string>> _dictionaries;
        /// <summary>
        /// Result of the last filter call; the profile dropdown's items are the first entries of
        /// this list in the same order.
        /// </summary>
        List<LCAProfile> _resources;

        string last_search = "";
        /// <summary>
        /// Cap on how many filtered profiles are added to the profile dropdown.
        /// </summary>
        int _max_resources_in_dropdown = 100;
        /// <summary>
        /// True when selections should be restored from their last saved text or id; set false by a
        /// filter change so the filters fall back to defaults and the profile list is not restored.
        /// </summary>
        bool flag = false;
        bool flag2 = true;

        #endregion variables

        #region Component setup
        /// <summary>
        /// Initializes a new instance of the Select_LCAProfile class.
        /// </summary>
        public Component_SelectLCAProfile_GUI()
          : base("Select LCA Profile", "LCA Profile",
              "Selects a LCA Profile. Use filters and search parameter to navigate the database.",
              "SeltaDex", "SeltaDex")
        { this.Hidden = true; }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Search String", "Search Profile", "Search LCA Profile in the database.", GH_ParamAccess.item);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_SeltaDex_GUI(), "LCA Profile", "LCA Profile",
                "LCA Profile for Life Cycle Analysis.", GH_ParamAccess.item);
        }
        #endregion

        #region User Interface Setup

        /// <summary>
        /// Builds two menus: one with the profile dropdown and one with the five filter dropdowns
        /// and the checkbox. The dropdowns start empty and are filled later in SolveInstance.
        /// </summary>
        protected override void RegisterEvaluationUnits(EvaluationUnitManager mngr)
        {
            var unit = new EvaluationUnit("ProfileSelector", "LCA Profile", "Select a Profile for the Life Cycle Analysis.");
            mngr.RegisterUnit(unit);

            var pSelectMenu = new GH_ExtendableMenu(0, "profile");
            pSelectMenu.Name = "Select Profile";
            pSelectMenu.Header = "Choose LCA Profile.";
            pSelectMenu.Expand();

            var pSelect = new MenuPanel(0, "Filter");
            pSelect.ShowToolTip = true;
            pSelect.Desciption = "Select LCA Profile.";
            pSelect.Name = "Choose LCA Profile.";

            var textSelectProfile = new MenuStaticText();
            textSelectProfile.Text = "LCA Profile";
            textSelectProfile.Header = "Choose LCA Profile.";
            pSelect.AddControl(textSelectProfile);

            _lcaDrop0 = new MenuDropDown(0, "dropdown1", "LCA Profile");
            // The profile dropdown has its own handler, because picking a profile must keep flag
            // true, unlike a filter change.
            _lcaDrop0.ValueChanged += _loadDrop0__valueChanged;
            _lcaDrop0.Header = "List of LCA Profiles.\n";
            _lcaDrop0.ShowToolTip = true;
            _lcaDrop0.Desciption = "";
            _lcaDrop0.Name = "LCA Profile";
            pSelect.AddControl(_lcaDrop0);

            unit.AddMenu(pSelectMenu);
            pSelectMenu.AddControl(pSelect);

            // Filter menu
            var pFilterMenu = new GH_ExtendableMenu(1, "filter");
            pFilterMenu.Name = "Filters";
            pFilterMenu.Header = "Filter LCA Profile.";
            pFilterMenu.Expand();

            var pFilters = new MenuPanel(1, "Filter");
            pFilters.ShowToolTip = true;
            pFilters.Desciption = "Filter LCA Profiles.";
            pFilters.Name = "Filters";

            var mapTo = new MenuStaticText();
            mapTo.Text = "Map to";
            mapTo.Header = "Filter for data domains";
            pFilters.AddControl(mapTo);

            _lcaDrop1 = new MenuDropDown(1, "dropdown1", "data domains");
            _lcaDrop1.ValueChanged += _loadDrop__valueChanged;
            _lcaDrop1.Header = "Filter for data domains.\n";
            _lcaDrop1.ShowToolTip = true;
            _lcaDrop1.Name = "Data Domain";
            _lcaDrop1.Desciption = "";
            pFilters.AddControl(_lcaDrop1);

            var DataSource = new MenuStaticText();
            DataSource.Text = "Data Source";
            DataSource.Header = "Filter for Data Source";
            pFilters.AddControl(DataSource);

            // The data source dropdown is created with index 5 but sits in the fifth slot of the
            // filter list used by populateDropDownMenus and updateResources.
            _lcaDrop5 = new MenuDropDown(5, "dropdown5", "epdPrograms");
            _lcaDrop5.ValueChanged += _loadDrop__valueChanged;
            _lcaDrop5.Header = "Filter for Data Source.\n";
            _lcaDrop5.ShowToolTip = true;
            _lcaDrop5.Name = "Data Source";
            _lcaDrop5.Desciption = "";
            pFilters.AddControl(_lcaDrop5);

            var textLCAProfileCountry = new MenuStaticText();
            textLCAProfileCountry.Text = "Country";
            textLCAProfileCountry.Header = "Filter for countries";
            pFilters.AddControl(textLCAProfileCountry);

            _lcaDrop2 = new MenuDropDown(2, "dropdown2", "countries");
            _lcaDrop2.ValueChanged += _loadDrop__valueChanged;
            _lcaDrop2.Header = "Filter for countries.\n";
            _lcaDrop2.ShowToolTip = true;
            _lcaDrop2.Name = "Country";
            _lcaDrop2.Desciption = "";
            pFilters.AddControl(_lcaDrop2);

            var textLCAProfileSubType = new MenuStaticText();
            textLCAProfileSubType.Text = "Material";
            textLCAProfileSubType.Header = "Filter for subtypes";
            pFilters.AddControl(textLCAProfileSubType);

            _lcaDrop3 = new MenuDropDown(3, "dropdown3", "subtypes");
            _lcaDrop3.ValueChanged += _loadDrop__valueChanged;
            _lcaDrop3.Header = "Filter for subtypes.\n";
            _lcaDrop3.ShowToolTip = true;
            _lcaDrop3.Name = "Subtype";
            _lcaDrop3.Desciption = "";
            pFilters.AddControl(_lcaDrop3);

            var textLCAProfileType = new MenuStaticText();
            textLCAProfileType.Text = "Type";
            textLCAProfileType.Header = "Filter for types";
            pFilters.AddControl(textLCAProfileType);

            _lcaDrop4 = new MenuDropDown(4, "dropdown4", "types");
            _lcaDrop4.ValueChanged += _loadDrop__valueChanged;
            _lcaDrop4.Header = "Filter for types.\n";
            _lcaDrop4.ShowToolTip = true;
            _lcaDrop4.Name = "Type";
            _lcaDrop4.Desciption = "";
            pFilters.AddControl(_lcaDrop4);

            

            _checkSystemsAndAssemblies = new MenuCheckBox(2, "checkbox_systems_assemblies", "Systems and assemblies");
            _checkSystemsAndAssemblies.ValueChanged += _assemblyCheck__valueChanged;
            _checkSystemsAndAssemblies.Name = "Display just Systems and assemblies";
            _checkSystemsAndAssemblies.Header = "Toggle display";
            // The checkbox starts from the field's current value; after loading, OnComponentLoaded
            // copies the checkbox state back into the field.
            _checkSystemsAndAssemblies.Active = _systems_assemblies;
            _checkSystemsAndAssemblies.Header = "Enables/disablesSystems and assemblies";
            pFilters.AddControl(_checkSystemsAndAssemblies);

            unit.AddMenu(pFilterMenu);
            pFilterMenu.AddControl(pFilters);
            
        }

        /// <summary>
        /// Sets flag so that the first solve restores saved filter and profile selections instead
        /// of applying defaults.
        /// </summary>
        protected override void OnComponentLoaded()
        {
            this.flag = true;
            _systems_assemblies = _checkSystemsAndAssemblies.Active;
            base.OnComponentLoaded();
        }

        protected override void OnComponentReset(GH_ExtendableComponentAttributes attr)
        {
            base.OnComponentReset(attr);
        }


        #region Even handlers
        /// <summary>
        /// Shared handler for all five filter dropdowns. It shows the full name of the chosen item
        /// as the description and clears flag before forcing a recompute.
        /// </summary>
        private void _loadDrop__valueChanged(object sender, EventArgs e)
        {
            var dropdown = (MenuDropDown)sender;
            dropdown.Desciption = dropdown.Items[dropdown.Value].name;
            this.flag = false;
            setModelProps();
        }

        private void _loadDrop0__valueChanged(object sender, EventArgs e)
        {
            var item = (MenuDropDown)sender;
            // The dropdown's Value is used as an index into _resources, which holds up to as many
            // entries as the dropdown items and in the same order.
            item.Desciption = _resources[item.Value].FullName;
            this.flag = true;
            this.flag2 = false;
            setModelProps();
        }

        /// <summary>
        /// Toggling the checkbox changes the systems-and-assemblies argument passed to the next
        /// FilterResources call.
        /// </summary>
        private void _assemblyCheck__valueChanged(object sender, EventArgs e)
        {
            _systems_assemblies = ((MenuCheckBox)sender).Active;
            setModelProps();
        }

        protected void setModelProps()
        {
            // Expiring with recompute set to true re-runs SolveInstance, which rebuilds the
            // profile list from the new filter state.
            this.ExpireSolution(true);
        }

        #endregion

        /// <summary>
        /// Fills the five filter dropdowns and _resourceNames. SolveInstance calls it only while
        /// the domain dropdown has no items.
        /// </summary>
        void populateDropDownMenus()
        {  // This is called the first time this is solved, not in OnComponentLoaded()

            List<MenuDropDown> filterDropdowns = new List<MenuDropDown> { _lcaDrop1, _lcaDrop2, _lcaDrop3, _lcaDrop4, _lcaDrop5 };
            // Dictionary order matches filterDropdowns: Domains go to _lcaDrop1, Countries to
            // _lcaDrop2, SubTypes to _lcaDrop3, Types to _lcaDrop4 and DataSource to _lcaDrop5.
            _dictionaries = new List<Dictionary<string, string>> { ResourceCollection.Domains, ResourceCollection.Countries, ResourceCollection.SubTypes, ResourceCollection.Types, ResourceCollection.DataSource };
            _resourceNames = new List<List<string>>();
            for (int j = 0; j < 5; j++)
            {
                List<string> names = new List<string>();
                // "ALL" is added to both the names list and the dropdown first, so each dictionary
                // entry sits at the same index in both.
                names.Add("ALL");
                filterDropdowns[j].Clear();
                filterDropdowns[j].AddItem("ALL", "ALL");
                foreach (var entry in _dictionaries[j])
                {
                    // The key is stored for filtering, while the dropdown displays the entry's
                    // value.
                    names.Add(entry.Key);
                    string label = (entry.Value.Length <= _maxMenuItemLength) ? entry.Value : entry.Value.Substring(0, _maxMenuItemLength);
                    filterDropdowns[j].AddItem(entry.Value, label);
                }

                // Shows at most 10 rows at once; a dictionary with 3 entries gives 4 items and 4
                // visible rows.
                filterDropdowns[j].VisibleItemCount = Math.Min(10, filterDropdowns[j].Items.Count);
                _resourceNames.Add(names);

                if (flag)
                {
                    // Restores each filter by finding the index of its last valid text among the
                    // item names.
                    var itemNames = filterDropdowns[j].Items.Select(x => x.name).ToList();
                    var idx = itemNames.IndexOf(filterDropdowns[j].LastValidText);
                    filterDropdowns[j].Value = Math.Min(filterDropdowns[j].Items.Count, idx);
                } else
                {
                    // Set defaults only for types and domains, e.g. "generic" and "CML".
                    // Not done when flag is true.
                    if (j == 3 && filterDropdowns[j].LastValidText != "")
                    {
                        // For the types filter, the default is the index of the "generic" key; for
                        // domains it is "CML". Both depend on those keys being present in the
                        // dictionaries.
                        filterDropdowns[j].Value = _resourceNames[j].IndexOf("generic");
                    }
                    else if (j == 0 && filterDropdowns[j].LastValidText != "")
                    {
                        filterDropdowns[j].Value = _resourceNames[j].IndexOf("CML");
                    }
                    else
                    {
                        filterDropdowns[j].Value = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the profile dropdown. With reset, it queries FilterResources using the key at
        /// each filter's selected index; without reset, it reuses the existing _resources.
        /// </summary>
        void updateResources(out string msg, string searchstring, bool reset = true)
        {
            msg = "";

            // The previously chosen id is read before Clear so the same profile can be selected
            // again after the list is rebuilt.
            string id = _lcaDrop0.LastValidId;

            _lcaDrop0.Clear();
            if (reset)
            {
                _resources = Component_LCAProfile.FilterResources(
                        _resourceNames[0][_lcaDrop1.Value], _resourceNames[1][_lcaDrop2.Value], _resourceNames[2][_lcaDrop3.Value], _resourceNames[3][_lcaDrop4.Value], _resourceNames[4][_lcaDrop5.Value], searchstring, _systems_assemblies
                        );
            }

            if (_resources.Count > 0)
            {
                // With 250 matches only the first 100 are added, but VisibleItemCount still uses
                // the full count capped at 10.
                var itemCount = Math.Min(_max_resources_in_dropdown, _resources.Count);
                for (int j = 0; j < itemCount; j++)
                {
                    string fullName = _resources[j].FullName;
                    string profileId = _resources[j].Id;
                    string label = (fullName.Length <= _maxMenuItemLength) ? fullName : fullName.Substring(0, _maxMenuItemLength);
                    // Each item keeps the profile id, so the selection can be matched by id on the
                    // next rebuild even if its position changes.
                    _lcaDrop0.AddItem(fullName, label, profileId);
                }
                _lcaDrop0.VisibleItemCount = Math.Min(10, _resources.Count);
                _lcaDrop0.Desciption = _lcaDrop0.Items[0].name;
            }
            else
            {
                _lcaDrop0.Value = 0;
            }

            // The selection is restored only when flag is set; after a filter change, the profile
            // dropdown's value is not set here.
            if (flag)
            {
                int index = 0;
                if (_lcaDrop0.Items.Count > 0 && id != "")
                {
                    var ids = _lcaDrop0.Items.Select(x => x.id).ToList();
                    index = ids.IndexOf(id);
                    // When the saved id is not in the new list, the selection returns to the first
                    // profile and a warning message may be returned.
                    if (index < 0)
                    {
                        if ((_lcaDrop0.LastValidText == "") && _lcaDrop0.LastValidId != "")
                            msg = "LCA Profile dropdown menu reset to default. Saved resource was not found in the database.";
                        index = 0;
                    }
                }
                _lcaDrop0.Value = index;
            }
        }

        /// <summary>
        /// Per solve: stop on a collection error, fill the filters on first use, filter by the
        /// search input, warn if the saved profile was lost, then output the selected profile.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit)
        {
            // A non-empty collection error stops the solve before any dropdown is touched.
            if (ResourceCollection.CollectionError != "")
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ResourceCollection.CollectionError);
                return;
            }
            Attributes.PerformLayout();
            string errMsg = "";

            // An empty domain dropdown means the filter menus have not been filled yet.
            if (_lcaDrop1.Items.Count == 0)
            {
                populateDropDownMenus();
            }
             
            string strSearch = "";
            // The search input is optional; when nothing is connected, strSearch keeps its empty
            // value.
            DA.GetData(0, ref strSearch);

            updateResources(out errMsg, strSearch, true);

            if (errMsg != "")
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, errMsg);
            }


            // Setting flag after each solve means later solves, except those started by a filter
            // change, keep the current profile by id.
            this.flag = true;

            LCAProfile profile;
            // When no profile matches, the method returns without setting output 0.
            if (_resources.Count > 0)
            {
                // The dropdown value indexes _resources directly, because the dropdown items are
                // the first entries of _resources in the same order.
                profile = _resources[_lcaDrop0.Value];
            } else
            { 
                profile = null;
                return;
            }

            DA.SetData(0, profile);
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.SelectProfile; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{a0c2a5e0-1ecb-422e-9ff7-941b95f3bd7b}"); }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }


        /// <summary>
        /// Builds the help page from the component's name and description and points it to the help
        /// address given by Server.HelpURL.
        /// </summary>
        protected override string HtmlHelp_Source()
        {
            var html = new Grasshopper.GUI.HTML.GH_HtmlFormatter(this);
            html.Title = Name;
            html.Description = "<p>" + Description + "<br><br><br><b>More information in Customer Support Center:</b></p>";
            html.WebPageURI = Server.HelpURL;
            return html.HtmlFormat();
        }
    }
}
