/*
 * Colours construction geometry in the Rhino viewport by one of several life cycle results, puts
 * text tags beside each part, and outputs only the constructions that pass a class and material
 * filter. SolveInstance reads the input and rebuilds a set of per-construction lists and Id-keyed
 * dictionaries that share one index per drawn construction. It then runs UpdateResults,
 * UpdateTags, UpdateFilters, UpdateDisplayColors and UpdateComponents in that order, and rebuilds
 * the two drop-downs last. Menu handlers store the new setting and call setModelProps, which
 * expires the solution so that SolveInstance runs again. The draw and bake overrides only read the
 * cached lists and colours that the last solve left behind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;

using SeltaDex.Utilities;
using SeltaDex.LCA;
using SeltaDex.UIWidgets;
using SeltaDex.GUI;

namespace SeltaDex.Deprecated
{
    /// <summary>
    /// Grasshopper component with switchable evaluation units; its menus are built in
    /// RegisterEvaluationUnits, and every setting they hold is read back during SolveInstance or
    /// while drawing.
    /// </summary>
    public class Component_VisualizeResults_GUI_OBSOLETE : GH_SwitcherComponent
    {
        /// <summary>
        /// Menu index chosen at the last drop-down change; the drop-down rebuild restores a
        /// selection only while the new item count is greater than this index.
        /// </summary>
        int dropDown_class_tempValue = 0;
        int dropDown_material_tempValue = 0;

        /// <summary>
        /// Filled from the solved data after each solve; item 0 is always "ALL", which
        /// UpdateFilters reads as no filter.
        /// </summary>
        private MenuDropDown _dropDown_class;
        private MenuDropDown _dropDown_material;

        /// <summary>
        /// Its Active state switches Result Absolute tags to per-class sums and makes
        /// DrawViewportMeshes skip classes without a sum.
        /// </summary>
        private MenuCheckBox _groupingcheck;

        /// <summary>
        /// Menu labels are cut to 20 characters, and at most 10 rows show at once.
        /// </summary>
        private static int MAXIMUM_MENU_ITEM_LENGTH = 20;
        private static int MAXIMUM_MENU_COUNT = 10;

        /// <summary>
        /// Full class and material names picked in the drop-downs; UpdateFilters compares
        /// constructions against them only while the matching drop-down index is not 0.
        /// </summary>
        string _activeClassFilter = "";
        string _activeMaterialFilter = "";

        bool _hasTags = true;
        /// <summary>
        /// Set in SolveInstance: -1 when no tag button is on, otherwise the active button's index,
        /// which picks the case in UpdateTags.
        /// </summary>
        int _activeTagIndex = -1;
        /// <summary>
        /// Text height for Draw3dText; the slider keeps it between 0 and 1.
        /// </summary>
        double _tagsDisplayScale = 0.3;
        MenuRadioButtonGroup _tagGrp;
        MenuSlider _slider_tagsDisplayScale;

        /// <summary>
        /// Tag text per construction, drawn at the same index as the geometry; in Class, Status and
        /// Comment modes it is the source list itself, not a copy.
        /// </summary>
        List<string> _displayTags = new List<string>();
        /// <summary>
        /// Selects the value list in UpdateResults; indices above 2 are quintile schemes, whose
        /// values UpdateDisplayColors flips before sampling.
        /// </summary>
        int _activeColorSchemeIndex = 0;
        /// <summary>
        /// Slider positions in percent (0 to 100) of the data range; at 0 and 100 the colours span
        /// the whole gradient.
        /// </summary>
        double _lowBoundScale = 0;
        double _highBoundScale = 100;
        MenuRadioButtonGroup _colorSchemeGrp;
        MenuSlider _slider_lowBound;
        MenuSlider _slider_highBound;
        /// <summary>
        /// Data range of the active value list, set by UpdateResults and used as the source range
        /// for every Map call in UpdateDisplayColors.
        /// </summary>
        double _lowBound;
        double _highBound;

        /// <summary>
        /// After a solve this holds only constructions with geometry, in the same order as the
        /// per-construction lists below.
        /// </summary>
        List<Construction> _lca_components = new List<Construction>();
        /// <summary>
        /// Output list: the constructions whose draw activity is true.
        /// </summary>
        List<Construction> _lca_components_filtered = new List<Construction>();

        //Geometry component with tags
        List<Guid> _component_ids = new List<Guid>();
        /// <summary>
        /// Parallel lists: entry i of each one belongs to the i-th construction that has geometry.
        /// </summary>
        List<IGH_GeometricGoo> _component_geometry = new List<IGH_GeometricGoo>();
        /// <summary>
        /// Sum of ResultAbsolute per class, plus the first geometry met for each class, built only
        /// in grouped mode.
        /// </summary>
        Dictionary<string, double> _groupedtags = new Dictionary<string, double>();
        Dictionary<string, IGH_GeometricGoo> _groupedgeom = new Dictionary<string, IGH_GeometricGoo>();
        List<string> _component_classes = new List<string>();
        List<string> _component_comment = new List<string>();
        List<string> _component_status = new List<string>();
        List<double> _component_resultAbsolute = new List<double>();
        List<double> _component_resultByVolume = new List<double>();
        List<double> _component_resultShare = new List<double>();
        List<double> _component_intensityQuintile = new List<double>();
        List<double> _component_absoluteShareQuintile = new List<double>();

        // List of common elements
        List<Material> _lca_elements = new List<Material>();
        /// <summary>
        /// Keyed by construction Id, one inner entry per element; two inputs with the same Id make
        /// Dictionary.Add throw during SolveInstance.
        /// </summary>
        Dictionary<Guid, List<string>> _element_ids = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_areas = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_searchStrings = new Dictionary<Guid, List<string>>();
        /// <summary>
        /// Full resource names, which the material drop-down lists and the material filter matches
        /// against.
        /// </summary>
        Dictionary<Guid, List<string>> _element_FullNames = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_MaterialNames = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_SubTypes = new Dictionary<Guid, List<string>>();

        //Component_weighing
        List<bool> _component_drawActivity = new List<bool>();


        //COLORS
        Color _col_inactive = Color.DimGray;
        /// <summary>
        /// Rebuilt on each solve that reaches the colour step: from the input colours when more
        /// than two are given, otherwise with its default stops.
        /// </summary>
        ColorGradient _gradient;
        /// <summary>
        /// Colour per construction, same index as _displayValues; filtered-out entries hold
        /// _col_inactive.
        /// </summary>
        List<Color> _display_colors = new List<Color>();
        List<double> _displayValues = new List<double>();

        /// <summary>
        /// Registers the name, nickname, description, category and subcategory shown in
        /// Grasshopper.
        /// </summary>
        public Component_VisualizeResults_GUI_OBSOLETE()
            : base("Visualize Results", "Results", "3D Model is colored and value tags are added according to CO2e of each Construction",
                  "SeltaDex", "SeltaDex")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Read as a data tree in SolveInstance and flattened, so the branch structure is not
            // kept.
            pManager.AddParameter(new Param_SeltaDex_GUI(), "Construction", "Construction", "Constructions for result visualization.", GH_ParamAccess.list);
            pManager[0].Optional = false;
            // Optional; fewer than three colours fall back to the default gradient.
            pManager.AddColourParameter("Colour", "Col", "Optional range of Colours", GH_ParamAccess.list);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Receives the filtered construction list at the end of a solve.
            pManager.AddGenericParameter("Constructions", "Cons", "Constructions with results from Life Cycle Analysis.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Besides the base reset, empties both filter drop-downs; the next solve fills them again.
        /// </summary>
        protected override void OnComponentReset(SeltaDex.UIWidgets.GH_ExtendableComponentAttributes attr)
        {
            base.OnComponentReset(attr);
            _dropDown_class.Clear();
            _dropDown_material.Clear();

        }


        protected override void OnComponentLoaded()
        {
            // currently empty
        }

        /// <summary>
        /// Builds one "ModelView" unit holding three menus: tags, render filter and render colours.
        /// Each control's ValueChanged event is wired to a handler that stores the new setting and
        /// triggers a new solve.
        /// </summary>
        protected override void RegisterEvaluationUnits(EvaluationUnitManager mngr)
        {
            EvaluationUnit modelView_unit = new EvaluationUnit("ModelView", "View", "Model View Options.", null);
            mngr.RegisterUnit(modelView_unit);

            //Tags Menu
            GH_ExtendableMenu menu_tags = new GH_ExtendableMenu(0, "tags") { Name = "Tags", Header = "" };
            menu_tags.Expand();

            //Panel layout
            MenuPanel panel_tags = new MenuPanel(0, "panel_tags") { Name = "Enables/Disables tags.", Header = "Set here the display of tags." };

            //Panel Controls
            MenuStaticText text_displayScale = new MenuStaticText() { Text = "Display Scale", Header = "Controls the scale of displayed results.\n" };
            // Starts at the current _tagsDisplayScale within a 0 to 1 range.
            _slider_tagsDisplayScale = new MenuSlider(0, "scale", 0, 1, _tagsDisplayScale, 2) { Name = "Scale", Header = "Scale tags display." };
            _slider_tagsDisplayScale.ValueChanged += _displayScaleSlider__valueChanged;
            panel_tags.AddControl(text_displayScale);
            panel_tags.AddControl(_slider_tagsDisplayScale);

            // MinActive 0 lets the user switch every tag off, which SolveInstance reads as
            // _hasTags = false; MaxActive 1 keeps a single tag mode.
            _tagGrp = new MenuRadioButtonGroup(0, "radiogrp_tags");
            _tagGrp.Direction = MenuRadioButtonGroup.LayoutDirection.Vertical;
            _tagGrp.ValueChanged += _tagGrp__valueChanged;
            _tagGrp.MaxActive = 1;
            _tagGrp.MinActive = 0;

            // UpdateTags expects modes 0 to 8 in the order these buttons are added below.
            MenuRadioButton button_materialTag = new MenuRadioButton(0, "radio_materialTag", "Resource", MenuRadioButton.Alignment.Horizontal) { Name = "Material" };
            MenuRadioButton button_classTag = new MenuRadioButton(1, "radio_classTag", "Class", MenuRadioButton.Alignment.Horizontal) { Name = "Class" };
            MenuRadioButton button_resultAbsTag = new MenuRadioButton(2, "radio_resultAbsTag", "Result Absolute", MenuRadioButton.Alignment.Horizontal) { Name = "Result Absolute" };
            MenuRadioButton button_resultVolTag = new MenuRadioButton(3, "radio_resultVolTag", "Result By Volume", MenuRadioButton.Alignment.Horizontal) { Name = "Result By Volume" };
            MenuRadioButton button_resultShareTag = new MenuRadioButton(4, "radio_resultShareTag", "Result Share", MenuRadioButton.Alignment.Horizontal) { Name = "Result Share" };
            MenuRadioButton button_QuintileIntenseTag = new MenuRadioButton(4, "radio_QuintileIntenseTag", "Quintile Intensity", MenuRadioButton.Alignment.Horizontal) { Name = "Quintile Intensity" };
            MenuRadioButton button_QuintileAbsTag = new MenuRadioButton(4, "radio_QuintileAbsTag", "Quintile Absolute Share", MenuRadioButton.Alignment.Horizontal) { Name = "Quintile Absolute Share" };
            MenuRadioButton button_statusTag = new MenuRadioButton(4, "radio_statusTag", "Status", MenuRadioButton.Alignment.Horizontal) { Name = "Status" };
            MenuRadioButton button_comentTag = new MenuRadioButton(4, "radio_CommentTag", "Comment", MenuRadioButton.Alignment.Horizontal) { Name = "Comment" };


            _tagGrp.AddButton(button_materialTag);
            _tagGrp.AddButton(button_classTag);
            _tagGrp.AddButton(button_resultAbsTag);
            _tagGrp.AddButton(button_resultVolTag);
            _tagGrp.AddButton(button_resultShareTag);
            _tagGrp.AddButton(button_QuintileIntenseTag);
            _tagGrp.AddButton(button_QuintileAbsTag);
            _tagGrp.AddButton(button_statusTag);
            _tagGrp.AddButton(button_comentTag);
            panel_tags.AddControl(_tagGrp);

            
            // The Active flag starts false, so tags are per construction until it is switched on.
            _groupingcheck = new MenuCheckBox(0, "check the pointless tickbox", "tickbox 1");
            _groupingcheck.ValueChanged += _groupCheck__valueChanged;
            _groupingcheck.Active = false;
            _groupingcheck.Header = "have fun ticking the boxes";

            // Only panel_tags is placed in the tags menu.
            menu_tags.AddControl(panel_tags);
            modelView_unit.AddMenu(menu_tags);



            // Filter Menu
            GH_ExtendableMenu menu_filters = new GH_ExtendableMenu(1, "render Filter") { Name = "Render Filter", Header = "" };

            menu_filters.Expand();

            // Panel Layout
            MenuPanel panel_filter = new MenuPanel(1, "filter")
            { ShowToolTip = true, Desciption = "Select render filters.", Name = "Filter." };
            MenuStaticText text_filter = new MenuStaticText()
            { Text = "Filter", Header = "Choose a filter." };

            panel_filter.AddControl(text_filter);

            // Panel Controls
            _dropDown_class = new MenuDropDown(0, "dropDown_class", "class")
            { Header = "Filter for class.\n", ShowToolTip = true, Name = "Class", Desciption = "" };
            // A selection change re-filters, recolours and re-solves.
            _dropDown_class.ValueChanged += _classDrop__valueChanged;
            panel_filter.AddControl(_dropDown_class);


            MenuStaticText text_material = new MenuStaticText() { Text = "Material", Header = "Filter for material" };
            panel_filter.AddControl(text_material);

            // Items are supplied by UpdateDropDownMaterial from every construction's element full
            // names.
            _dropDown_material = new MenuDropDown(1, "dropDown_material", "material") { Header = "Filter for material.\n", ShowToolTip = true, Name = "Material", Desciption = "" };
            _dropDown_material.ValueChanged += _materialDrop__valueChanged;
            panel_filter.AddControl(_dropDown_material);

            // add panel to menu
            menu_filters.AddControl(panel_filter);

            // register menu in unit
            modelView_unit.AddMenu(menu_filters);


            // Color Menu
            GH_ExtendableMenu menu_color = new GH_ExtendableMenu(2, "render colors")
            {
                Name = "Render Colors",
                Header = "Choose a color scheme."
            };

            // Set whether the menu is expanded first
            menu_color.Expand();

            // Panel Layout
            MenuPanel panel_colors = new MenuPanel(2, "colors")
            { ShowToolTip = true, Desciption = "Select render color scheme.", Name = "Colors" };

            // Panel Controls
            MenuStaticText text_boundLower = new MenuStaticText() { Text = "Lower Result Threshold", Header = "Controls the lower numerical range of displayed colors.\n" };
            // Both bound sliders work in percent of the data range; the lower one starts at 0 and
            // the upper one at 100.
            _slider_lowBound = new MenuSlider(0, "low bound", 0, 100, 0, 2) { Name = "low bound", Header = "Change low bound of color range." };
            _slider_lowBound.ValueChanged += _lowBoundSlider__valueChanged;
            panel_colors.AddControl(text_boundLower);
            panel_colors.AddControl(_slider_lowBound);

            MenuStaticText text_boundUpper = new MenuStaticText() { Text = "Upper Result Threshold", Header = "Controls the upper numerical range of displayed colors.\n" };
            _slider_highBound = new MenuSlider(1, "high bound", 0, 100, 100, 2) { Name = "high bound", Header = "Change high bound of color range." };
            _slider_highBound.ValueChanged += _highBoundSlider__valueChanged;
            panel_colors.AddControl(text_boundUpper);
            panel_colors.AddControl(_slider_highBound);

            // MinActive 1 keeps one colour scheme selected, so SolveInstance can read its first
            // active index.
            _colorSchemeGrp = new MenuRadioButtonGroup(1, "radiogrp_color");
            _colorSchemeGrp.Direction = MenuRadioButtonGroup.LayoutDirection.Vertical;
            _colorSchemeGrp.ValueChanged += _colorGrp__valueChanged;
            _colorSchemeGrp.MaxActive = 1;
            _colorSchemeGrp.MinActive = 1;

            MenuRadioButton button_resultAbsColor = new MenuRadioButton(0, "radio_resultAbsColor", "Result Absolut", MenuRadioButton.Alignment.Horizontal) { Name = "Result Absolut" };
            MenuRadioButton button_resultVolColor = new MenuRadioButton(1, "radio_resultVolColor", "Result Volume", MenuRadioButton.Alignment.Horizontal) { Name = "Result Volume" };
            MenuRadioButton button_resultShareColor = new MenuRadioButton(2, "radio_resultShareColor", "Result Share", MenuRadioButton.Alignment.Horizontal) { Name = "Result Share" };
            MenuRadioButton button_quintileIntensColor = new MenuRadioButton(3, "radio_quintileIntensColor", "Quintile Intensity", MenuRadioButton.Alignment.Horizontal) { Name = "Quintile Intensity" };
            MenuRadioButton button_QuintileAbsColor = new MenuRadioButton(4, "radio_QuintileAbsColor", "Quintile Absolute Share", MenuRadioButton.Alignment.Horizontal) { Name = "Quintile Absolute Share" };


            // Result Absolute is the scheme selected before the user picks another.
            button_resultAbsColor.Active = true;

            _colorSchemeGrp.AddButton(button_resultAbsColor);
            _colorSchemeGrp.AddButton(button_resultVolColor);
            _colorSchemeGrp.AddButton(button_resultShareColor);
            _colorSchemeGrp.AddButton(button_quintileIntensColor);
            _colorSchemeGrp.AddButton(button_QuintileAbsColor);
            panel_colors.AddControl(_colorSchemeGrp);

            // add panel to menu
            menu_color.AddControl(panel_colors);

            // register menu in unit
            modelView_unit.AddMenu(menu_color);
        }
        /// <summary>
        /// Grouping change only re-solves; UpdateTags reads the checkbox state during that solve.
        /// </summary>
        private void _groupCheck__valueChanged(object sender, EventArgs e)
        {
            // update tag display
            setModelProps();
        }

        /// <summary>
        /// Rebuilds the class drop-down from the solved classes while keeping the user's choice.
        /// The current label is saved first, the list is cleared and refilled with "ALL" plus one
        /// item per distinct truncated label, and the saved entry is then looked up by full name.
        /// Example: class "ExternalWallInsulatedPanel" (26 characters) is shown as
        /// "ExternalWallInsulate".
        /// </summary>
        void UpdateDropDownClass()
        {
            string activeMenuEntry = _dropDown_class.LastValidText;

            _dropDown_class.Clear();
            _dropDown_class.AddItem("ALL", "ALL");

            foreach (string classType in _component_classes)
            {
                string display_name = classType.Length <= MAXIMUM_MENU_ITEM_LENGTH ? classType :
                    classType.Substring(0, MAXIMUM_MENU_ITEM_LENGTH);

                // Duplicates are detected on the item content, which is the truncated label here.
                // Two classes sharing their first 20 characters therefore yield one entry.
                if (!_dropDown_class.Items.Exists(item => item.content == display_name))
                {
                    _dropDown_class.AddItem(classType, display_name);
                }
            }

            // With 25 items only 10 rows show, and the list scrolls.
            _dropDown_class.VisibleItemCount = Math.Min(MAXIMUM_MENU_COUNT, _dropDown_class.Items.Count);

            // The old choice is found again by name, so it stays selected even if its position in
            // the rebuilt list has changed.
            if (_dropDown_class.Items.Count > dropDown_class_tempValue)
            {
                List<string> classNames = _dropDown_class.Items.Select(x => x.name).ToList();
                int value = classNames.IndexOf(activeMenuEntry);
                _dropDown_class.Value = value;
            }
        }

        /// <summary>
        /// Same rebuild as the class drop-down, but items come from all element full names of all
        /// constructions, flattened; a material used in several constructions gives one item
        /// because labels already present are skipped.
        /// </summary>
        void UpdateDropDownMaterial()
        {
            string activeMenuEntry = _dropDown_material.LastValidText;

            _dropDown_material.Clear();
            _dropDown_material.AddItem("ALL", "ALL");

            var allMaterialNames = _element_FullNames.Values.SelectMany(v => v).ToList();

            foreach (string element in allMaterialNames)
            {
                string display_name = element.Length <= MAXIMUM_MENU_ITEM_LENGTH ? element :
                    element.Substring(0, MAXIMUM_MENU_ITEM_LENGTH);

                if (!_dropDown_material.Items.Exists(item => item.content == display_name))
                {
                    _dropDown_material.AddItem(element, display_name);
                }
            }

            _dropDown_material.VisibleItemCount = Math.Min(MAXIMUM_MENU_COUNT, _dropDown_material.Items.Count);

            if (_dropDown_material.Items.Count > dropDown_material_tempValue)
            {
                List<string> names = _dropDown_material.Items.Select(x => x.name).ToList();
                int value = names.IndexOf(activeMenuEntry);
                _dropDown_material.Value = value;
            }
        }

        /// <summary>
        /// Stores the new text height, rebuilds the tag text, then re-solves so the viewport
        /// redraws.
        /// </summary>
        private void _displayScaleSlider__valueChanged(object sender, EventArgs e)
        {
            MenuSlider slider = (MenuSlider)sender;
            _tagsDisplayScale = slider.Value;
            #region update
            UpdateTags();

            // update scene
            setModelProps();
            #endregion
        }

        /// <summary>
        /// Tag mode is read back from the radio group in the next SolveInstance.
        /// </summary>
        private void _tagGrp__valueChanged(object sender, EventArgs e)
        {
            // update tag display
            setModelProps();
        }

        /// <summary>
        /// The scheme index is read back in SolveInstance before UpdateResults picks the value
        /// list.
        /// </summary>
        private void _colorGrp__valueChanged(object sender, EventArgs e)
        {
            // update color body
            setModelProps();
        }
        /// <summary>
        /// Stores the lower percentage and recolours at once; the re-solve that follows recolours
        /// again from fresh data.
        /// </summary>
        private void _lowBoundSlider__valueChanged(object sender, EventArgs e)
        {
            MenuSlider slider = (MenuSlider)sender;
            _lowBoundScale = slider.Value;
            #region update
            UpdateDisplayColors();

            // update scene
            setModelProps();
            #endregion
        }
        /// <summary>
        /// Same as the lower bound handler, for the upper percentage.
        /// </summary>
        private void _highBoundSlider__valueChanged(object sender, EventArgs e)
        {
            MenuSlider slider = (MenuSlider)sender;
            _highBoundScale = slider.Value;
            #region update
            UpdateDisplayColors();

            // update scene
            setModelProps();
            #endregion
        }

        /// <summary>
        /// The chosen item's name is the full class string, or "ALL" for item 0. Find returns null
        /// when no class equals that name, as for "ALL"; UpdateFilters does not compare the class
        /// filter while the index is 0. The index is stored for the next drop-down rebuild.
        /// </summary>
        private void _classDrop__valueChanged(object sender, EventArgs e)
        {
            MenuDropDown menu = (MenuDropDown)sender;
            string activeMenuEntry = menu.Items[menu.Value].name;
            dropDown_class_tempValue = menu.Value;
            _activeClassFilter = _component_classes.Find(str => str.Equals(activeMenuEntry));
            menu.Desciption = _activeClassFilter;

            #region Update Component
            UpdateFilters();
            UpdateDisplayColors();
            #endregion

            // update scene
            setModelProps();
        }

        /// <summary>
        /// Looks up the chosen name among all element full names, then re-filters, recolours and
        /// re-solves like the class handler.
        /// </summary>
        private void _materialDrop__valueChanged(object sender, EventArgs e)
        {
            MenuDropDown menu = (MenuDropDown)sender;
            dropDown_material_tempValue = menu.Value;

            List<string> allMaterialNames = _element_FullNames.Values.SelectMany(v => v).ToList();
            _activeMaterialFilter = allMaterialNames.Find(str => str.Equals(menu.Items[menu.Value].name));
            menu.Desciption = _activeMaterialFilter;

            #region Update Component
            UpdateFilters();
            UpdateDisplayColors();
            #endregion

            // update scene
            setModelProps();
        }

        /// <summary>
        /// Reads the menu state, rebuilds every per-construction cache from the input, runs the
        /// update steps in order, and outputs the filtered list. It returns early, with no output
        /// and the old caches kept, on invalid items or when no construction has a positive
        /// ResultAbsolute.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit)
        {
            #region Query Display Mode
            // A tag mode is active when any button in the pattern is on; the first active index
            // becomes the mode.
            if (_tagGrp.GetPattern().Contains(true))
            {
                _hasTags = true;
                _activeTagIndex = _tagGrp.GetActiveInt()[0];
            }
            else
            {
                _hasTags = false;
                _activeTagIndex = -1;
            }
            _activeColorSchemeIndex = _colorSchemeGrp.GetActiveInt()[0];
            #endregion

            //GET COLOR LIST HERE
            List<Color> customCols = new List<Color>();

            GH_Structure<GH_SeltaDex> input_components;
            // Empty or missing input clears every cache, so nothing is drawn or baked; no output
            // is set.
            if (!DA.GetDataTree(0, out input_components) || input_components.DataCount == 0)
            {
                // Component empty.
                _component_ids.Clear();
                _component_geometry.Clear();
                _component_classes.Clear();
                _component_comment.Clear();
                _component_status.Clear();
                _component_resultAbsolute.Clear();
                _component_resultByVolume.Clear();
                _component_resultShare.Clear();
                _component_intensityQuintile.Clear();
                _component_absoluteShareQuintile.Clear();
                _element_ids.Clear();
                _element_searchStrings.Clear();
                _element_FullNames.Clear();
                _element_MaterialNames.Clear();
                _element_SubTypes.Clear();
                _element_areas.Clear();
                _component_drawActivity.Clear();
                _groupedtags.Clear();
                _groupedgeom.Clear();
                _displayTags.Clear();
            }
            else
            {
                // Component has data.


                /// Get Data
                List<GH_SeltaDex> component_wrappers = input_components.AllData(false).Select(obj => obj as GH_SeltaDex).ToList();
                // Any item that is not a GH_SeltaDex aborts the solve with a warning. Cached lists
                // from the last solve stay as they were.
                if (component_wrappers.Any(x => x == null) || component_wrappers.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide valid LCA Components.");
                    return;
                }

                // Each wrapped Value is cast to Construction.
                _lca_components = component_wrappers.Select(lca => lca.Value as Construction).ToList();
                // Without any positive absolute result the solve stops here, before the caches are
                // cleared.
                if (!_lca_components.Any(x => x.ResultAbsolute > 0)) { return; }

                // The colour input is optional; if nothing is read the list stays empty and the
                // default gradient is used.
                DA.GetDataList(1, customCols);

                // COLORS
                if (customCols.Count > 2)
                {
                    // Three or more colours are needed for a custom gradient; one or two are
                    // ignored.
                    _gradient = new ColorGradient(customCols);
                }
                else
                {
                    _gradient = new ColorGradient();
                }

                // Every cache is cleared before the loop refills them, so lists from the last
                // solve never mix with new entries.
                _component_ids.Clear();
                _component_geometry.Clear();
                _component_classes.Clear();
                _component_comment.Clear();
                _component_status.Clear();
                _component_resultAbsolute.Clear();
                _component_resultByVolume.Clear();
                _component_resultShare.Clear();
                _component_intensityQuintile.Clear();
                _component_absoluteShareQuintile.Clear();
                _element_ids.Clear();
                _element_searchStrings.Clear();
                _element_FullNames.Clear();
                _element_MaterialNames.Clear();
                _element_SubTypes.Clear();
                _element_areas.Clear();
                _component_drawActivity.Clear();
                _groupedtags.Clear();
                _groupedgeom.Clear();
                _displayTags.Clear();

                for (int j = 0; j < _lca_components.Count; j++)
                {
                    Construction lca = _lca_components[j];
                    // Constructions without geometry are left out of every list and dictionary,
                    // and out of _lca_components after this loop, so index j is the same part in
                    // all of them.
                    if (lca.GeometryBase == null)
                    {
                        continue;
                    }

                    // The Id is also the key into each element dictionary.
                    _component_ids.Add(lca.Id);
                    // The geometry tested above is what gets drawn and baked, wrapped as goo.
                    _component_geometry.Add(GH_Convert.ToGeometricGoo(lca.GeometryBase));
                    System.Diagnostics.Debug.WriteLine($"DEBUG: geometry = {lca.GeometryBase.ObjectType}");

                    _component_classes.Add(lca.Class);
                    // A missing comment is shown as "-" so the Comment tag is never null.
                    string lca_comment = (lca.Comment == null) ? "-" : lca.Comment;
                    _component_comment.Add(lca_comment);
                    _component_status.Add(lca.Status);

                    _component_resultAbsolute.Add(lca.ResultAbsolute);
                    _component_resultByVolume.Add(lca.ResultByVolume);
                    _component_resultShare.Add(lca.ResultShare);
                    _component_intensityQuintile.Add(lca.IntensityQuintile);
                    _component_absoluteShareQuintile.Add(lca.AbsoluteShareQuintile);

                    // All constructions start visible; UpdateFilters then turns off the ones the
                    // filters exclude.
                    _component_drawActivity.Add(true);

                    List<string> ids = new List<string>();
                    List<string> searchStrings = new List<string>();
                    List<string> fullNames = new List<string>();
                    List<string> materialNames = new List<string>();
                    List<string> subTypes = new List<string>();
                    List<string> areas = new List<string>();

                    // Each element adds one entry to each inner list, so the six lists of one
                    // construction share their indices.
                    foreach (var element in lca.Elements)
                    {
                        LCAProfile resource = element.Resource;

                        ids.Add(resource.Id);
                        searchStrings.Add(resource.SearchString);
                        fullNames.Add(resource.FullName);

                        // Cut to 20 characters; this short form is what the Material tag mode
                        // shows.
                        string menuEntry = resource.FullName.Length > MAXIMUM_MENU_ITEM_LENGTH ? resource.FullName.Substring(0, MAXIMUM_MENU_ITEM_LENGTH) : resource.FullName;
                        materialNames.Add(menuEntry);
                        subTypes.Add(resource.SubType);
                        areas.Add(resource.Area);
                    }

                    // One dictionary entry per construction that has geometry, keyed by its Id.
                    _element_ids.Add(lca.Id, ids);
                    _element_searchStrings.Add(lca.Id, searchStrings);
                    _element_FullNames.Add(lca.Id, fullNames);
                    _element_MaterialNames.Add(lca.Id, materialNames);
                    _element_SubTypes.Add(lca.Id, subTypes);
                    _element_areas.Add(lca.Id, areas);
                }
                _lca_components.RemoveAll(x => x.GeometryBase == null);

                // UpdateResults takes Min and Max of the value list, which throw on an empty
                // sequence, so it runs only when at least one construction was added.
                if (_component_resultAbsolute.Count > 0)
                {
                    UpdateResults();
                }

                // UPDATE
                UpdateTags();
                // Filters run before the colour step because UpdateDisplayColors reads the draw
                // activity they set, and UpdateComponents after both.
                UpdateFilters();
                UpdateDisplayColors();

                UpdateComponents();
                // The drop-downs are rebuilt last, so this solve filtered with the indices chosen
                // before the rebuild.
                UpdateDropDownClass();
                UpdateDropDownMaterial();

                // Only constructions that pass the filters are output.
                DA.SetDataList(0, _lca_components_filtered);
            }
        }


        /// <summary>
        /// Maps t linearly from [min, max] to [minTarget, maxTarget]; min and max must differ.
        /// Example: Map(25, 0, 100, 10, 50) = 10 + 25 * 40 / 100 = 20.
        /// </summary>
        private double Map(double t, double min, double max, double minTarget, double maxTarget)
        {
            return minTarget + (t - min) * (maxTarget - minTarget) / (max - min);
        }


        // update geometry transparency
        void UpdateFilters()
        {
            // Sets one visibility flag per construction from the two drop-down indices: class
            // only, material only, or both must match; with both at "ALL", once the class list has
            // items, everything is visible. Example: class "Wall" with material "ALL" hides a
            // "Roof" construction. While the class drop-down is still empty, as on the first
            // solve, the flags keep the true set by SolveInstance.
            for (int i = 0; i < _lca_components.Count; i++)
            {
                //CLASS
                if (_dropDown_class.Value != 0 && _dropDown_material.Value == 0)
                {
                    string currentElementClass = _lca_components[i].Class;
                    if (currentElementClass == _activeClassFilter)
                    {
                        _component_drawActivity[i] = true;
                    }
                    else
                    {
                        _component_drawActivity[i] = false;
                    }
                }

                //MATERIAL
                if (_dropDown_class.Value == 0 && _dropDown_material.Value != 0)
                {
                    // Element names are looked up by the construction's Id, which SolveInstance
                    // added for every kept construction.
                    List<string> currentMaterialNames = _element_FullNames[_lca_components[i].Id];
                    if (currentMaterialNames.Exists(s => s.Equals(_activeMaterialFilter)))
                    {
                        _component_drawActivity[i] = true;
                    }
                    else
                    {
                        _component_drawActivity[i] = false;
                    }
                }

                //CLASS & MATERIAL
                if (_dropDown_class.Value != 0 && _dropDown_material.Value != 0)
                {
                    string currentElementClass = _lca_components[i].Class;
                    List<string> currentMaterialNames = _element_FullNames[_lca_components[i].Id];

                    if (currentElementClass == _activeClassFilter && currentMaterialNames.Exists(s => s.Equals(_activeMaterialFilter)))
                    {
                        _component_drawActivity[i] = true;
                    }
                    else
                    {
                        _component_drawActivity[i] = false;
                    }
                }
                // The Items.Count check leaves the flags untouched while the class drop-down has
                // not been filled yet.
                if (_dropDown_class.Items.Count > 0 && _dropDown_class.Value == 0 && _dropDown_material.Value == 0)
                {
                    _component_drawActivity[i] = true;
                }
            }
        }

        /// <summary>
        /// Builds the tag text for the active tag mode and re-reads the text height from the
        /// slider.
        /// </summary>
        void UpdateTags()
        {
            if (_hasTags)
            {
                switch (_activeTagIndex)
                {
                    // One tag per dictionary entry; a construction with several elements gets one
                    // numbered line each, as in "Item-00: Concrete". A construction must have at
                    // least one element, or First throws.
                    case 0: // Material
                        _displayTags = new List<string>();
                        foreach (KeyValuePair<Guid, List<string>> kvp in _element_MaterialNames)
                        {
                            string val = "";
                            if (kvp.Value.Count > 1)
                            {
                                val = String.Join("\n", kvp.Value.Select((v, i) => $"Item-{i:00}: {v}").ToArray());
                            }
                            else
                            {
                                val = kvp.Value.First();
                            }
                            _displayTags.Add(val);
                        }
                        break;

                    case 1: // Class
                        // Assigns the class list itself, not a copy.
                        _displayTags = _component_classes;
                        break;

                    case 2: // Result Absolute
                        // In grouped mode ResultAbsolute is summed per class and the first
                        // geometry of each class is kept. Example: Wall 10, Wall 5, Roof 7 gives
                        // Wall 15 and Roof 7. This branch leaves _displayTags unchanged.
                        if (_groupingcheck.Active)
                        {
                            for (int i = 0; i < _component_resultAbsolute.Count; i++)
                            {
                                if (!_groupedtags.ContainsKey(_component_classes[i]))
                                {
                                    _groupedtags.Add(_component_classes[i], _component_resultAbsolute[i]);
                                    _groupedgeom.Add(_component_classes[i], _component_geometry[i]);
                                }
                                else
                                {
                                    _groupedtags[_component_classes[i]] += _component_resultAbsolute[i];
                                }
                            }
                        }
                        else
                        {
                            // Values are rounded to two decimals and printed in the current
                            // culture, so 3.14159 becomes "3.14".
                            _displayTags = _component_resultAbsolute.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        }
                        break;

                    case 3: // Result By Volume
                        _displayTags = _component_resultByVolume.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        break;

                    case 4: // Result Share
                        _displayTags = _component_resultShare.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        break;

                    case 5: // Result Intense Quantile
                        _displayTags = _component_intensityQuintile.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        break;

                    case 6: // Result Abs Share Quantile
                        _displayTags = _component_absoluteShareQuintile.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        break;

                    case 7: // Status
                        _displayTags = _component_status;
                        break;

                    case 8: // Comment
                        _displayTags = _component_comment;
                        break;
                }
            }

            // Re-read here so the scale matches the slider even when tags were rebuilt by a solve
            // and not by the slider handler.
            _tagsDisplayScale = _slider_tagsDisplayScale.Value;
        }

        /// <summary>
        /// Points _displayValues at the value list of the active colour scheme and sets the data
        /// bounds. Example: values 2, 4, 9 give 2 to 9; values that are all 5 give 0 to 5, so the
        /// range is not empty when the maximum is not zero.
        /// </summary>
        void UpdateResults()
        {
            switch (_activeColorSchemeIndex)
            {
                case 0: // Result
                    // The list is shared, not copied, so _displayValues has the same length as the
                    // other per-construction lists.
                    _displayValues = _component_resultAbsolute;
                    break;
                case 1: // Volume
                    _displayValues = _component_resultByVolume;
                    break;
                case 2: // Share
                    _displayValues = _component_resultShare;
                    break;
                case 3: // Intense Quantile
                    _displayValues = _component_intensityQuintile;
                    break;
                case 4: // Abs Share Quantile
                    _displayValues = _component_absoluteShareQuintile;
                    break;
            }

            _lowBound = _displayValues.Min() == _displayValues.Max() ? 0 : _displayValues.Min();
            _highBound = _displayValues.Max();

        }


        /// <summary>
        /// Turns each display value into a gradient colour. When a slider is off its default, the
        /// data range is squeezed into a band of itself. Example: data 10 to 50 with sliders at 25
        /// and 75 gives a band of 20 to 40; value 10 maps to 20 and samples the gradient at 0.25,
        /// and value 50 samples at 0.75.
        /// </summary>
        void UpdateDisplayColors()
        {
            // calculate colors
            _display_colors.Clear();
            for (int i = 0; i < _displayValues.Count; i++)
            {
                double value = _displayValues[i];

                // invert quintile values
                if (_activeColorSchemeIndex > 2)
                {
                    // Quintiles are flipped within the data range, so with quintiles 1 to 5, 1
                    // becomes 5 and 5 becomes 1. The flip reverses which end of the gradient each
                    // quintile gets.
                    value = _lowBound + _highBound - value;
                }

                // limit value to range
                if (value < _lowBound) value = _lowBound;
                if (value > _highBound) value = _highBound;

                // Both bounds left at their defaults (0 and 100) skip the remap, and the band
                // stays the full data range.
                double lowScale = _lowBoundScale != 0 || _highBoundScale != 100 ? Map(_lowBoundScale, 0, 100, _lowBound, _highBound) : _lowBound;
                double highScale = _lowBoundScale != 0 || _highBoundScale != 100 ? Map(_highBoundScale, 0, 100, _lowBound, _highBound) : _highBound;

                // ajust the display value
                value = Map(value, _lowBound, _highBound, lowScale, highScale);

                // adjust color sample
                double colorSample = Map(value, _lowBound, _highBound, 0, 1);
                // The sample lies between 0 and 1 because the clamped value is remapped into a
                // band within the data range.
                Color col = _gradient.QueryColorAtNormalizedParameter(colorSample);

                // The flag at the same index decides colour or grey; the grey colour also tells
                // DrawViewportMeshes to skip shading.
                _display_colors.Add(_component_drawActivity[i] ? col : _col_inactive);
            }
        }

        /// <summary>
        /// Copies every construction whose flag is true into the output list, keeping their order.
        /// </summary>
        void UpdateComponents()
        {
            _lca_components_filtered.Clear();
            for (int i = 0; i < _component_drawActivity.Count; i++)
            {
                if (_component_drawActivity[i])
                {
                    _lca_components_filtered.Add(_lca_components[i]);
                }
            }
        }




        /// <summary>
        /// Expiring the solution runs SolveInstance again, which reads the current menu state and
        /// rebuilds the caches and colours.
        /// </summary>
        protected void setModelProps()
        {
            ExpireSolution(true);
        }

        /// <summary>
        /// Render Component geometry.
        /// </summary>
        /// <param name="args"></param>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Draws only when the value list and geometry list have the same length, so every
            // geometry index has a colour.
            if (_displayValues.Count == _component_geometry.Count)
            {
                for (int i = 0; i < _component_geometry.Count; i++)
                {
                    // Only Brep, Surface and Mesh goo are drawn; any other geometry type is passed
                    // over.
                    if (_component_geometry[i] is null) continue;

                    if (_component_geometry[i] is GH_Brep goo_brep && goo_brep.Value != null)
                    {
                        args.Display.DrawBrepWires(goo_brep.Value, _display_colors[i]);
                    }
                    else if (_component_geometry[i] is GH_Surface goo_surface && goo_surface.Value != null)
                    {
                        args.Display.DrawBrepWires(goo_surface.Value, _display_colors[i]);
                    }
                    else if (_component_geometry[i] is GH_Mesh goo_mesh && goo_mesh.Value != null)
                    {
                        args.Display.DrawMeshWires(goo_mesh.Value, _display_colors[i]);
                    }
                }

                base.DrawViewportWires(args);
            }
        }

        /// <summary>
        /// Render Component geometry.
        /// </summary>
        /// <param name="args"></param>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Shades visible constructions with their result colour and then draws leader lines
            // and text tags next to them.
            if (_displayValues.Count == _component_geometry.Count)
            {
                for (int i = 0; i < _component_geometry.Count; i++)
                {
                    // Filtered-out constructions get no shading and keep only their grey wires.
                    if (_display_colors[i] == _col_inactive) continue;

                    // Both sides use 0.3 transparency, so surfaces behind stay visible and open
                    // surfaces show colour from either side.
                    DisplayMaterial mat = new DisplayMaterial
                    {
                        Diffuse = _display_colors[i],
                        BackDiffuse = _display_colors[i],
                        IsTwoSided = true,
                        Transparency = 0.3,
                        BackTransparency = 0.3
                    };

                    if (_component_geometry[i] is null) continue;
                    if (_component_geometry[i] is GH_Brep goo_brep && goo_brep.Value != null)
                    {
                        args.Display.DrawBrepShaded(goo_brep.Value, mat);
                    }
                    else if (_component_geometry[i] is GH_Surface goo_surface && goo_surface.Value != null)
                    {
                        args.Display.DrawBrepShaded(goo_surface.Value, mat);
                    }
                    else if (_component_geometry[i] is GH_Mesh goo_mesh && goo_mesh.Value != null)
                    {
                        args.Display.DrawMeshShaded(goo_mesh.Value, mat);
                    }
                }
            }

            // Tags use the same index as the geometry, so each tag sits at its own construction.
            if (_hasTags)
            {
                for (int i = 0; i < _displayTags.Count; i++)
                {
                    if (!_component_drawActivity[i])
                    {
                        continue;
                    }
                    // In grouped mode, constructions whose class has no sum get no tag.
                    if (_groupingcheck.Active && !_groupedtags.ContainsKey(_component_classes[i]))
                    {
                        continue;
                    }

                    if (_component_geometry[i] is null) continue;

                    Point3d centerpoint = Point3d.Unset;
                    if (_component_geometry[i] is GH_Brep goo_brep && goo_brep.Value != null)
                    {
                        centerpoint = Centerpoint(goo_brep.Value);
                    }
                    else if (_component_geometry[i] is GH_Surface goo_surface && goo_surface.Value != null)
                    {
                        centerpoint = Centerpoint(goo_surface.Value);
                    }
                    else if (_component_geometry[i] is GH_Mesh goo_mesh && goo_mesh.Value != null)
                    {
                        // For meshes the anchor is the vertex with the largest X coordinate, not
                        // an average.
                        centerpoint = goo_mesh.Value.Vertices.OrderBy(vert => vert.X).Last();
                    }

                    #region render tags

                    // With depth testing off, leaders and text draw over geometry that would hide
                    // them; it is turned on again after each tag.
                    args.Display.EnableDepthTesting(false);

                    Plane cameraPlane;
                    // The near frustum plane gives axes aligned with the screen, so the leader and
                    // the text follow the current view.
                    args.Viewport.GetFrustumNearPlane(out cameraPlane);

                    // The leader goes 0.4 units diagonally right and up on screen, then 0.2 units
                    // to the right, in model units.
                    Vector3d moveVectorToCamera = cameraPlane.XAxis + cameraPlane.YAxis;
                    Vector3d moveVectorText = cameraPlane.XAxis;

                    moveVectorToCamera *= 0.4;
                    moveVectorText *= 0.2;


                    //Create Line
                    Point3d p0 = Point3d.Add(centerpoint, moveVectorToCamera);
                    // The text plane takes its origin from the leader end, so the text starts
                    // where the leader stops and faces the camera.
                    Point3d p1 = Point3d.Add(p0, moveVectorText);

                    Line lineOne = new Line(centerpoint, p0);
                    Line lineTwo = new Line(p0, p1);

                    args.Display.DrawLine(lineOne, Color.Black);
                    args.Display.DrawLine(lineTwo, Color.Black);

                    //display point
                    args.Display.DrawPoint(centerpoint, PointStyle.Circle, 2, Color.Black);


                    //Create Plane

                    cameraPlane.Origin = p1;

                    // Text height is the tag scale from the slider.
                    args.Display.Draw3dText(_displayTags[i], Color.Black, cameraPlane, _tagsDisplayScale, "Arial", false, false, Rhino.DocObjects.TextHorizontalAlignment.Left, Rhino.DocObjects.TextVerticalAlignment.Middle);
                    args.Display.EnableDepthTesting(true);

                    #endregion
                }
            }

            base.DrawViewportMeshes(args);
        }

        /// <summary>
        /// Returns the mean of the brep's vertex positions, adding each one already divided by the
        /// count. Example: the eight corners of a cube from 0 to 2 give (1, 1, 1). A brep with no
        /// vertices returns the origin.
        /// </summary>
        public Point3d Centerpoint(Rhino.Geometry.Brep brep)
        {
            Point3d centerpoint = Point3d.Origin;

            for (int i = 0; i < brep.Vertices.Count; i++)
            {
                centerpoint += brep.Vertices[i].Location / brep.Vertices.Count;
            }
            return centerpoint;
        }


        /// <summary>
        /// Bakes Component geometry.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="attr"></param>
        /// <param name="obj_ids"></param>
        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes attr, List<Guid> obj_ids)
        {
            for (int i = 0; i < _component_geometry.Count; i++)
            {
                attr = new ObjectAttributes();
                attr.ColorSource = ObjectColorSource.ColorFromObject;
                // ColorFromObject makes the object's own colour win over its layer colour.
                attr.ObjectColor = _display_colors[i];

                // If no branch matches, nothing is added to obj_ids.
                Guid id = Guid.Empty;

                if (_component_geometry[i] is null) continue;
                if (_component_geometry[i] is GH_Brep goo_brep && goo_brep.Value != null)
                {
                    id = doc.Objects.AddBrep(goo_brep.Value, attr);
                }
                else if (_component_geometry[i] is GH_Surface goo_surface && goo_surface.Value != null)
                {
                    id = doc.Objects.AddBrep(goo_surface.Value, attr);
                }
                else if (_component_geometry[i] is GH_Mesh goo_mesh && goo_mesh.Value != null)
                {
                    id = doc.Objects.AddMesh(goo_mesh.Value, attr);
                }

                // Only ids of objects that were added are reported back.
                if (id != Guid.Empty) obj_ids.Add(id);
            }
        }


        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.VisualizeResults; }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed Guid to identify the component type in saved
            // definitions, so it must not change.
            get { return new Guid("0974a9cc-443d-47a9-aac1-5cd81983e33d"); }
        }
        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component out of the toolbar while existing definitions
            // can still load it.
            get { return GH_Exposure.hidden; }
        }


        /// <summary>
        /// Builds the help page from the component name and description, linking to the help
        /// address in Server.HelpURL.
        /// </summary>
        protected override string HtmlHelp_Source()
        {
            GH_HtmlFormatter formatter = new GH_HtmlFormatter(this);
            formatter.Title = this.Name;
            formatter.Description = "<p>" + this.Description + "<br><br><br><b>More information in Customer Support Center:</b></p>";
            formatter.WebPageURI = SeltaDex.Utilities.Server.HelpURL;
            return formatter.HtmlFormat();
        }

    }
}
