/*
 * Lets the user pick an LCA profile from the resource database through filter dropdowns, a profile
 * dropdown and an optional search string. The filter dropdowns are filled once from
 * ResourceCollection's five dictionaries. Each solve passes the selected keys and the search text
 * to FilterResources, rebuilds the profile dropdown from the result and outputs the selected
 * profile. The flag field decides whether the previous profile is reselected by name: it is set
 * after load, after a direct profile pick and at the end of each solve, and cleared when a filter
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;

using SeltaDex.Utilities;
using SeltaDex.UIWidgets;
using SeltaDex.LCA;
using SeltaDex.HelperLibraries;

namespace SeltaDex.Deprecated
{
    /// <summary>
    /// Each dropdown's event handler expires the solution, so every selection change flows back
    /// through SolveInstance.
    /// </summary>
    [Serializable]
    public class Component_SelectLCAProfile_OBSOLETE_GUI : GH_SwitcherComponent
    {
        /// <summary>
        /// Index 0 lists the matching profiles; indices 1 to 5 are filters for domain, country,
        /// subtype, type and data source.
        /// </summary>
        MenuDropDown _lcaDrop0, _lcaDrop1, _lcaDrop2, _lcaDrop3, _lcaDrop4, _lcaDrop5;

        MenuCheckBox _checkSystemsAndAssemblies;
        bool _systems_assemblies;

        /// <summary>
        /// Holds one key list per filter dropdown, each starting with "ALL", so a dropdown index
        /// maps directly to the key sent to FilterResources.
        /// </summary>
        List<List<string>> _resourceNames;
        List<Dictionary<string, string>> _dictionaries;
        /// <summary>
        /// Holds the current filtered profiles in the same order as the profile dropdown's items,
        /// so the dropdown index selects the output profile.
        /// </summary>
        List<LCAProfile> _resources;

        /// <summary>
        /// Dropdown labels are cut to this many characters; a 27-character name shows only its
        /// first 20.
        /// </summary>
        int _maxMenuItemLength = 20;
        /// <summary>
        /// Caps how many profiles are added to the dropdown, even when the filter matches more.
        /// </summary>
        int _max_resources_in_dropdown = 100;
        /// <summary>
        /// When true, the profile and filter dropdowns restore their previous selection by name
        /// instead of taking defaults.
        /// </summary>
        bool flag = false;
        string last_search = "";
        public Component_SelectLCAProfile_OBSOLETE_GUI()
            : base("Select LCA Profile", "LCA Profile", "Selects a LCA Profile. Use filters and search parameter to navigate the database.", "SeltaDex", "SeltaDex")
        {
            // Hides the component's geometry preview.
            this.Hidden = true;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Search String", "Search Profile", "Search LCA Profile in the database.", GH_ParamAccess.item); pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new GUI.Param_SeltaDex_GUI(), "LCA Profile", "LCA Profile", "LCA Profile for Life Cycle Analysis.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Builds one evaluation unit with a profile menu and a filter menu. The filter menu holds
        /// the five filter dropdowns and the systems-and-assemblies checkbox.
        /// </summary>
        protected override void RegisterEvaluationUnits(EvaluationUnitManager mngr)
        {
            EvaluationUnit unit = new EvaluationUnit("ProfileSelector", "LCA Profile", "Select a Profile for the Life Cycle Analysis.");

            mngr.RegisterUnit(unit);

            //~Menu 0: SELECTION OF LCA PROFILE
            GH_ExtendableMenu EM = new GH_ExtendableMenu(0, "profile");
            EM.Name = "Select Profile";
            EM.Header = "Choose LCA Profile.";
            EM.Expand();
            MenuPanel MP = new MenuPanel(0, "Filter");
            MP.ShowToolTip = true;
            MP.Desciption = "Select LCA Profile.";
            MP.Name = "Choose LCA Profile.";
            //~Text field
            MenuStaticText staticText = new MenuStaticText();
            staticText.Text = "LCA Profile";
            staticText.Header = "Choose LCA Profile.";
            MP.AddControl(staticText);
            //~Drop-down menu
            _lcaDrop0 = new MenuDropDown(0, "dropdown1", "LCA Profile");
            _lcaDrop0.ValueChanged += this._loadDrop0__valueChanged;
            _lcaDrop0.Header = "List of LCA Profiles.\n";
            _lcaDrop0.ShowToolTip = true;
            _lcaDrop0.Name = "LCA Profile";
            _lcaDrop0.Desciption = "";
            MP.AddControl(_lcaDrop0);
            unit.AddMenu(EM);
            EM.AddControl(MP);

            //~Menu 1: SELECTION OF LCA PROFILE BY FILTERS
            EM = new GH_ExtendableMenu(1, "filter");
            EM.Name = "Filters";
            EM.Header = "Filter LCA Profile.";
            EM.Expand();
            MP = new MenuPanel(1, "Filter");
            MP.ShowToolTip = true;
            MP.Desciption = "Filter LCA Profiles.";
            MP.Name = "Filters";
            //~Text field
            staticText = new MenuStaticText();
            staticText.Text = "Map to";
            staticText.Header = "Filter for data domains";
            MP.AddControl(staticText);
            //~Drop-down menu data domain
            _lcaDrop1 = new MenuDropDown(1, "dropdown1", "data domains");
            _lcaDrop1.ValueChanged += this._loadDrop__valueChanged;
            _lcaDrop1.Header = "Filter for data domains.\n";
            _lcaDrop1.ShowToolTip = true;
            _lcaDrop1.Name = "Data Domain";
            _lcaDrop1.Desciption = "";
            MP.AddControl(_lcaDrop1);
            //~Text field
            staticText = new MenuStaticText();
            staticText.Text = "Data Source";
            staticText.Header = "Filter for Data Source";
            MP.AddControl(staticText);
            //Drop down data source
            _lcaDrop5 = new MenuDropDown(5, "dropdown5", "epdPrograms");
            _lcaDrop5.ValueChanged += this._loadDrop__valueChanged;
            _lcaDrop5.Header = "Filter for Data Source.\n";
            _lcaDrop5.ShowToolTip = true;
            _lcaDrop5.Name = "Data Source";
            _lcaDrop5.Desciption = "";
            MP.AddControl(_lcaDrop5);
            //~Text field
            staticText = new MenuStaticText();
            staticText.Text = "Country";
            staticText.Header = "Filter for countries";
            MP.AddControl(staticText);
            //~Drop-down menu country
            _lcaDrop2 = new MenuDropDown(2, "dropdown2", "countries");
            _lcaDrop2.ValueChanged += this._loadDrop__valueChanged;
            _lcaDrop2.Header = "Filter for countries.\n";
            _lcaDrop2.ShowToolTip = true;
            _lcaDrop2.Name = "Country";
            _lcaDrop2.Desciption = "";
            MP.AddControl(_lcaDrop2);
            //~Text field
            staticText = new MenuStaticText();
            staticText.Text = "Material";
            staticText.Header = "Filter for subtypes";
            MP.AddControl(staticText);
            //~Drop-down menu subtype
            _lcaDrop3 = new MenuDropDown(3, "dropdown3", "subtypes");
            _lcaDrop3.ValueChanged += this._loadDrop__valueChanged;
            _lcaDrop3.Header = "Filter for subtypes.\n";
            _lcaDrop3.ShowToolTip = true;
            _lcaDrop3.Name = "Subtype";
            _lcaDrop3.Desciption = "";
            MP.AddControl(_lcaDrop3);
            //~Text field
            staticText = new MenuStaticText();
            staticText.Text = "Type";
            staticText.Header = "Filter for types";
            MP.AddControl(staticText);
            //~Drop-down menu type
            _lcaDrop4 = new MenuDropDown(4, "dropdown4", "types");
            _lcaDrop4.ValueChanged += this._loadDrop__valueChanged;
            _lcaDrop4.Header = "Filter for types.\n";
            _lcaDrop4.ShowToolTip = true;
            _lcaDrop4.Name = "Type";
            _lcaDrop4.Desciption = "";
            MP.AddControl(_lcaDrop4);


            //CHECKBOX 1
            _checkSystemsAndAssemblies = new MenuCheckBox(2, "checkbox_systems_assemblies", "Systems and assemblies");
            _checkSystemsAndAssemblies.ValueChanged += this._assemblyCheck__valueChanged;
            _checkSystemsAndAssemblies.Name = "Display just Systems and assemblies";
            _checkSystemsAndAssemblies.Header = "Toggle display";
            _checkSystemsAndAssemblies.Active = _systems_assemblies;
            _checkSystemsAndAssemblies.Header = "Enables/disablesSystems and assemblies";
            MP.AddControl(_checkSystemsAndAssemblies);


            unit.AddMenu(EM);
            EM.AddControl(MP);
        }

        /// <summary>
        /// Loading from a file sets the flag, so the first solve restores the saved selections by
        /// name.
        /// </summary>
        protected override void OnComponentLoaded()
        {
            flag = true;
            base.OnComponentLoaded();
        }
        protected override void OnComponentReset(GH_ExtendableComponentAttributes attr)
        {

            base.OnComponentReset(attr);
        }



        
        /// <summary>
        /// A filter change clears the flag, so the next solve does not try to reselect the previous
        /// profile by name. The tooltip shows the full item name.
        /// </summary>
        void _loadDrop__valueChanged(object sender, System.EventArgs e)
        {
            MenuDropDown dr = (MenuDropDown)sender;
            dr.Desciption = dr.Items[dr.Value].name;
            flag = false;
            setModelProps();
        }

        /// <summary>
        /// Uses _resources for the full name, relying on the dropdown and _resources sharing the
        /// same order. Setting the flag keeps this pick on the next solve.
        /// </summary>
        void _loadDrop0__valueChanged(object sender, System.EventArgs e)
        {
            MenuDropDown dr = (MenuDropDown)sender;
            dr.Desciption = _resources[dr.Value].FullName;
            flag = true;
            setModelProps();
        }

        /// <summary>
        /// Stores the checkbox state and re-solves.
        /// </summary>
        void _assemblyCheck__valueChanged(object sender, System.EventArgs e)
        {
            MenuCheckBox check = (MenuCheckBox)sender;
            _systems_assemblies = check.Active;
            setModelProps();
        }

        
        protected void setModelProps()
        {
            ExpireSolution(true);
        }
        /// <summary>
        /// Fills each filter dropdown with "ALL" and then one item per dictionary entry, in the
        /// same order as _resourceNames. This keeps the two lists aligned by index.
        /// </summary>
        private void populateDropDownMenus()
        {
            List<MenuDropDown> filterDropdowns = new List<MenuDropDown>() { _lcaDrop1,_lcaDrop2,_lcaDrop3, _lcaDrop4, _lcaDrop5 };

            // The order here must match filterDropdowns above: Domains feeds _lcaDrop1, Countries
            // _lcaDrop2, SubTypes _lcaDrop3, Types _lcaDrop4 and DataSource _lcaDrop5.
            _dictionaries = new List<Dictionary<string, string>>() { ResourceCollection.Domains, ResourceCollection.Countries,
                                                                    ResourceCollection.SubTypes, ResourceCollection.Types, ResourceCollection.DataSource };

            _resourceNames = new List<List<string>>();
            for (int i = 0; i < 5; i++)
            {
                List<string> names = new List<string>();
                names.Add("ALL");
                filterDropdowns[i].Clear();
                filterDropdowns[i].AddItem("ALL", "ALL");
                foreach (var entry in _dictionaries[i])
                {
                    names.Add(entry.Key);
                    string label = entry.Value.Length <= _maxMenuItemLength ? entry.Value : entry.Value.Substring(0, _maxMenuItemLength);
                    //adding text content with switch menu category
                    filterDropdowns[i].AddItem(entry.Value, label);
                }
                // Shows at most 10 rows at once; a list of 4 items shows 4.
                filterDropdowns[i].VisibleItemCount = Math.Min(10, filterDropdowns[i].Items.Count);
                _resourceNames.Add(names);

                // With the flag set, the dropdown reselects the item named LastValidText.
                // Otherwise defaults apply: the Types filter picks the "generic" key, the Domains
                // filter picks "CML", and the others fall back to "ALL".
                if (flag)
                {
                    var itemNames = filterDropdowns[i].Items.Select(x => x.name).ToList();
                    var lastValidIndex = itemNames.IndexOf(filterDropdowns[i].LastValidText);
                    
                    filterDropdowns[i].Value = Math.Min(filterDropdowns[i].Items.Count ,lastValidIndex);
                }
                else
                {
                    //Default dropdowns to better fit
                    if (i == 3 && (filterDropdowns[i].LastValidText != ""))
                    {
                        filterDropdowns[i].Value = _resourceNames[i].IndexOf("generic");
                    }
                    else if (i==0 && (filterDropdowns[i].LastValidText != ""))
                    {
                        filterDropdowns[i].Value = _resourceNames[i].IndexOf("CML");
                    }
                    else
                    {
                        filterDropdowns[i].Value = 0;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Rebuilds the profile dropdown from a fresh FilterResources query, unless reset is false,
        /// in which case the cached _resources are reused. The previous selection's name is
        /// captured before Clear, so it can be found again in the new list.
        /// </summary>
        private void updateResources(out string msg, string searchstring, bool reset = true)
        {
            msg = "";
            var last_text = _lcaDrop0.LastValidText;
            _lcaDrop0.Clear();
            if (reset)
            {
                // Each filter's selected index is translated into its dictionary key through
                // _resourceNames; index 0 sends "ALL".
                _resources = HelperLibraries.Component_LCAProfile.FilterResources(_resourceNames[0][_lcaDrop1.Value], _resourceNames[1][_lcaDrop2.Value], _resourceNames[2][_lcaDrop3.Value], _resourceNames[3][_lcaDrop4.Value], _resourceNames[4][_lcaDrop5.Value], searchstring);
            }
            if (_resources.Count > 0)
            {
                foreach (string fullName in _resources.Select(x => x.FullName).Take(_max_resources_in_dropdown))
                {
                    String label = fullName.Length <= _maxMenuItemLength ? fullName : fullName.Substring(0, _maxMenuItemLength);
                    _lcaDrop0.AddItem(fullName, label);
                }
                // The row count follows the full result count, not the capped item count.
                _lcaDrop0.VisibleItemCount = Math.Min(10, _resources.Count);
                _lcaDrop0.Desciption = _lcaDrop0.Items[0].name;
            }
            else
            {
                // With no matching profiles the dropdown stays empty, and SolveInstance outputs
                // nothing.
                _lcaDrop0.Value = 0;
            }
            if (flag)
            {
                var itemNames = _lcaDrop0.Items.Select(x => x.name).ToList();
                // Matches the whole saved name; with no saved name the first profile is kept.
                var lastValidIndex = last_text == "" ? 0 : itemNames.IndexOf(last_text);
                // A saved name missing from the new list causes a warning and falls back to the
                // first profile.
                if(lastValidIndex < 0)
                {
                    msg = "LCA Profile dropdown menu reset to default. Saved resource was not found in the database.";
                    lastValidIndex = 0;
                }
               
                _lcaDrop0.Value = lastValidIndex;
            }

        }


        /// <summary>
        /// Stops with the collection's error text when the database failed to load. Otherwise it
        /// fills the filters once, refilters on every solve and outputs the selected profile.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit)
        {
            if (ResourceCollection.CollectionError != "")
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ResourceCollection.CollectionError);
                return;
            }
            //Update size of text box input according to text field
            Attributes.PerformLayout();
            //If search string is given, update lca drop down menu
            string msg = "";

            // An empty domain dropdown means the filters were never filled, so population happens
            // only on the first solve.
            if (_lcaDrop1.Items.Count == 0)
            {
                populateDropDownMenus();
            }

            // Defaults to an empty search when input 0 is not connected.
            string search_string = "";
            DA.GetData(0, ref search_string);
            updateResources(out msg, search_string);
            if (msg != "")
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, msg);
            }
            // Setting the flag after every solve means later solves keep the current profile by
            // name until a filter change clears it again.
            flag = true;
            LCAProfile lca;
            // Returns without setting output when no profile matches, leaving the output empty.
            if (_resources.Count > 0)
            {
                lca = _resources[_lcaDrop0.Value];
            }
            else
            {
                lca = null;
                return;
            }


            DA.SetData(0, lca);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SelectProfile;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("cbe0314f-1c33-4cd0-bd24-853c4f587d47"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }


        protected override string HtmlHelp_Source()
        {
            Grasshopper.GUI.HTML.GH_HtmlFormatter gh = new Grasshopper.GUI.HTML.GH_HtmlFormatter(this);
            gh.Title = Name;
            gh.Description = "<p>" + this.Description + "<br>" +
                "<br><br>" +
                "<b>More information in Customer Support Center:</b>" +
                "</p>";
            gh.WebPageURI = Utilities.Server.HelpURL;
            return gh.HtmlFormat();
        }
    }
}
