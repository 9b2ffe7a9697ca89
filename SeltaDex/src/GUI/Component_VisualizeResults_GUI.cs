/*
 * Colours each input construction's geometry in the Rhino viewport by one of its life cycle
 * results on a colour gradient, can add a text tag to each one, and filters the constructions by
 * class and by material name. Only the constructions that pass the filter are sent to the output.
 * SolveInstance copies every construction that has geometry into lists that run in parallel, so
 * index i is the same construction in all of them, plus dictionaries keyed by construction Id. It
 * then runs the update steps in a fixed order. Each menu widget changes a field and expires the
 * solution, so SolveInstance runs again. The preview and bake overrides only read what the last
 * solve left behind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Rhino.Display;
using Rhino.DocObjects;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.HTML;
using System.Globalization;

using SeltaDex.Utilities;
using SeltaDex.Properties;
using SeltaDex.LCA;
using SeltaDex.UIWidgets;
using System.Diagnostics;

namespace SeltaDex.GUI
{
    /// <summary>
    /// A Grasshopper component with one switchable evaluation unit that holds the tag, filter and
    /// colour menus. Its state is the parallel lists below: geometry, draw activity, display values
    /// and colours must stay the same length, because the draw methods index them together.
    /// </summary>
    public class Component_VisualizeResults_GUI : GH_SwitcherComponent
    {

        #region parameters
        //// MODEL VIEW
        // controls
        private MenuDropDown _dropDown_class;
        /// <summary>
        /// The material filter dropdown. Item 0 is always "ALL" and means no material filter; the
        /// rest are the construction element full names, one per distinct truncated display text.
        /// </summary>
        private MenuDropDown _dropDown_material;
        /// <summary>
        /// The tag choice group. MinActive is 0, so it can have no active button, and SolveInstance
        /// then turns tags off.
        /// </summary>
        private MenuRadioButtonGroup _tagGrp;
        private MenuSlider _slider_tagsDisplayScale;
        private MenuRadioButtonGroup _colorSchemeGrp;
        /// <summary>
        /// The colour range sliders hold percentages from 0 to 100 of the current result bounds.
        /// UpdateDisplayColors uses them to narrow the part of the gradient that the results
        /// occupy.
        /// </summary>
        private MenuSlider _slider_lowBound;
        private MenuSlider _slider_highBound;

        // temp
        private int _dropDown_class_tempValue = 0;
        /// <summary>
        /// The last selected index of each dropdown. When a dropdown is rebuilt, this is only
        /// compared with the new item count to decide whether to restore the earlier selection.
        /// </summary>
        private int _dropDown_material_tempValue = 0;
        /// <summary>
        /// The class and material strings that the filters compare against. They are null when
        /// "ALL" is picked, because Find matches no class or material by that name, but
        /// UpdateFilters ignores them whenever the matching dropdown value is 0.
        /// </summary>
        private string _activeClassFilter = "";
        private string _activeMaterialFilter = "";

        // active params
        private bool _hasTags = true;
        /// <summary>
        /// Stays -1 while no tag button is active. Otherwise it selects a case in UpdateTags and
        /// DrawViewportMeshes, where 5 means one tag per class instead of one per construction.
        /// </summary>
        private int _activeTagIndex = -1;
        /// <summary>
        /// The text height passed to Draw3dText. It is refreshed from the scale slider in
        /// UpdateTags.
        /// </summary>
        private double _tagsDisplayScale = 0.3;
        /// <summary>
        /// The tag strings for the active tag type. There is one per construction, except for case
        /// 5, which has one per class.
        /// </summary>
        private List<string> _displayTags = new List<string>();

        /// <summary>
        /// Selects which result list UpdateResults copies into _displayValues. 0 to 3 are plain
        /// results and 4 and 5 are quintiles, which UpdateDisplayColors inverts.
        /// </summary>
        private int _activeColorSchemeIndex = 0;
        private double _lowBoundScale = 0;
        private double _highBoundScale = 100;

        // filter maximum menu item length
        private static int MAXIMUM_MENU_ITEM_LENGTH = 20;
        /// <summary>
        /// Display names are cut to 20 characters. A dropdown shows at most 10 rows at once, or
        /// fewer if it has fewer items.
        /// </summary>
        private static int MAXIMUM_MENU_COUNT = 10;

        /// <summary>
        /// The gradient is rebuilt on each successful solve from the colour input. The bounds are
        /// the minimum and maximum of _displayValues, found in UpdateResults.
        /// </summary>
        private ColorGradient _gradient;
        private double _lowBound;
        private double _highBound;

        #endregion

        #region Lists and Variables

        //// Constructions
        List<Construction> _lca_components = new List<Construction>();          // Input Constructions
        /// <summary>
        /// Holds only the constructions whose draw activity is true. UpdateComponents fills it and
        /// it becomes the component output.
        /// </summary>
        List<Construction> _lca_components_filtered = new List<Construction>(); // Output Constructions

        //// Construction parameter
        List<Guid> _component_ids = new List<Guid>();
        /// <summary>
        /// These per-construction lists are filled together in one loop in SolveInstance and skip
        /// constructions without geometry. Entry i of each list belongs to the same construction as
        /// _lca_components[i].
        /// </summary>
        List<GeometryBase> _component_geometry = new List<GeometryBase>();
        List<string> _component_classes = new List<string>();
        List<string> _component_units = new List<string>();
        List<string> _component_comment = new List<string>();
        List<string> _component_status = new List<string>();
        List<double> _component_resultAbsolute = new List<double>();
        List<double> _component_resultByVolume = new List<double>();
        List<double> _component_resultByClass = new List<double>();
        List<double> _component_resultShare = new List<double>();
        List<double> _component_intensityQuintile = new List<double>();
        List<double> _component_absoluteShareQuintile = new List<double>();
        /// <summary>
        /// The ResultAbsolute values summed for each class name. _component_resultbyclass then
        /// gives each construction the total of its own class.
        /// </summary>
        Dictionary<string, double> _dic_resultByClass = new Dictionary<string, double>();
        List<double> _component_resultbyclass = new List<double>();

        //// Material
        List<LCA.Material> _lca_elements = new List<LCA.Material>();
        /// <summary>
        /// Each dictionary maps a construction Id to one string per element of that construction,
        /// taken from the element's Resource, in element order.
        /// </summary>
        Dictionary<Guid, List<string>> _element_ids = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_areas = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_searchStrings = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_FullNames = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_MaterialNames = new Dictionary<Guid, List<string>>();
        Dictionary<Guid, List<string>> _element_SubTypes = new Dictionary<Guid, List<string>>();

        // draw parameters
        List<bool> _component_drawActivity = new List<bool>();
        /// <summary>
        /// The colour given to filtered-out constructions. DrawViewportMeshes compares a colour
        /// against it to skip shading.
        /// </summary>
        Color _col_inactive = Color.DimGray;
        List<Color> _display_colors = new List<Color>();
        /// <summary>
        /// Refers to one of the result lists chosen by UpdateResults. It is a reference, not a
        /// copy, so clearing that result list also empties it.
        /// </summary>
        List<double> _displayValues = new List<double>();
        #endregion

        /// <summary>
        /// Registers the component's name, nickname, description, and its category and subcategory
        /// in the Grasshopper toolbar.
        /// </summary>
        public Component_VisualizeResults_GUI()
            : base("Visualize Results", "Results", "3D Model is colored and value tags are added according to CO2e of each Construction", "SeltaDex", "SeltaDex")
        {
        }

        #region register standard inputs and ouputs
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input 0 takes a list of SeltaDex items. SolveInstance reads it as a data tree and
            // rejects the whole input if any item is not a GH_SeltaDex.
            pManager.AddParameter(new Param_SeltaDex_GUI(), "Construction", "Construction", "Constructions for result visualization.", GH_ParamAccess.list);
            pManager[0].Optional = false;

            // An optional list of colours. SolveInstance builds a custom gradient only from more
            // than two of them; with two or fewer it uses the default gradient.
            pManager.AddColourParameter("Colour", "Col", "Optional range of Colours", GH_ParamAccess.list);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Returns the filtered constructions. Nothing is written here when a solve returns
            // early or warns.
            pManager.AddGenericParameter("Constructions", "Cons", "Constructions with results from Life Cycle Analysis.", GH_ParamAccess.list);
        }
        #endregion

        #region Load Menu Structure
        /// <summary>
        /// On reset the dropdowns are emptied, and the next solve refills them from the current
        /// input.
        /// </summary>
        protected override void OnComponentReset(GH_ExtendableComponentAttributes attr)
        {
            base.OnComponentReset(attr);
            _dropDown_class.Clear();
            _dropDown_material.Clear();
        }

        protected override void OnComponentLoaded()
        {
            // The widgets were read from a saved definition without raising their events.
            _lowBoundScale = _slider_lowBound.Value;
            // Copying these values here lets the first solve after loading apply the saved colour
            // range and filters before any widget event fires.
            _highBoundScale = _slider_highBound.Value;
            _activeClassFilter = _dropDown_class.LastValidText;
            _activeMaterialFilter = _dropDown_material.LastValidText;
        }

        // create the main evaluation unit
        protected override void RegisterEvaluationUnits(EvaluationUnitManager mngr)
        {
            // A single unit holds three menus in this order: tags, render filter and render
            // colours.
            EvaluationUnit modelView_unit = new EvaluationUnit("ModelView", "View", "Model View Options.");
            mngr.RegisterUnit(modelView_unit);

            GH_ExtendableMenu tag_mnu = new GH_ExtendableMenu(0, "tags");
            tag_mnu.Name = "Tags";
            tag_mnu.Header = "";
            tag_mnu.Expand();

            MenuPanel tag_pnl = new MenuPanel(0, "panel_tags");
            tag_pnl.Name = "Enables/Disables tags.";
            tag_pnl.Header = "Set here the display of tags.";

            /////////////////////////////// SCALE  ///////////////////////////////
            MenuStaticText scaleText = new MenuStaticText();
            scaleText.Text = "Display Scale";
            scaleText.Header = "Controls the scale of displayed results.\n";
            // The scale slider starts at the _tagsDisplayScale field value. Its handler refreshes
            // the tags and expires the solution.
            _slider_tagsDisplayScale = new MenuSlider(0, "scale", 0.0d, 1.0d, _tagsDisplayScale, 2);
            _slider_tagsDisplayScale.Name = "Scale";
            _slider_tagsDisplayScale.Header = "Scale tags display.";

            // Every widget handler ends in setModelProps, so any menu change reruns SolveInstance.
            _slider_tagsDisplayScale.ValueChanged += new ValueChangeEventHandler(_displayScaleSlider__valueChanged);

            tag_pnl.AddControl(scaleText);
            tag_pnl.AddControl(_slider_tagsDisplayScale);

            /////////////////////////////// RESULTS VIEW RADIOOPTIONS FOR TAGS ///////////////////////////////
            _tagGrp = new MenuRadioButtonGroup(0, "radiogrp_tags");
            _tagGrp.Direction = MenuRadioButtonGroup.LayoutDirection.Vertical;
            _tagGrp.ValueChanged += new ValueChangeEventHandler(_tagGrp__valueChanged);
            // MaxActive 1 makes the group behave as single choice. MinActive 0 lets the user clear
            // it to hide all tags.
            _tagGrp.MaxActive = 1;
            _tagGrp.MinActive = 0;

            // The number given to each button is its index, and the buttons are added to the group
            // in the order listed below.
            MenuRadioButton radio_resProTag = new MenuRadioButton(0, "radio_materialTag", "Resource", MenuRadioButton.Alignment.Horizontal);
            radio_resProTag.Name = "Material";

            MenuRadioButton radio_classTag = new MenuRadioButton(1, "radio_classTag", "Class", MenuRadioButton.Alignment.Horizontal);
            radio_classTag.Name = "Class";

            MenuRadioButton radio_unitTag = new MenuRadioButton(2, "radio_unitsTag", "Units", MenuRadioButton.Alignment.Horizontal);
            radio_unitTag.Name = "Units";

            MenuRadioButton radio_impactTag = new MenuRadioButton(3, "radio_resultAbsTag", "Result Absolute", MenuRadioButton.Alignment.Horizontal);
            radio_impactTag.Name = "Result Absolute";

            MenuRadioButton radio_impactVolTag = new MenuRadioButton(4, "radio_resultVolTag", "Result By Volume", MenuRadioButton.Alignment.Horizontal);
            radio_impactVolTag.Name = "Result By Volume";

            MenuRadioButton radio_impactClassTag = new MenuRadioButton(5, "radio_resultClassTag", "Result By Class", MenuRadioButton.Alignment.Horizontal);
            radio_impactClassTag.Name = "Result By Class";

            MenuRadioButton radio_impactShareTag = new MenuRadioButton(6, "radio_resultShareTag", "Result Share", MenuRadioButton.Alignment.Horizontal);
            radio_impactShareTag.Name = "Result Share";

            MenuRadioButton radio_quintileIntenseTag = new MenuRadioButton(7, "radio_QuintileIntenseTag", "Quintile Intensity", MenuRadioButton.Alignment.Horizontal);
            radio_quintileIntenseTag.Name = "Quintile Intensity";

            MenuRadioButton radio_quintileAbsShareTag = new MenuRadioButton(8, "radio_QuintileAbsTag", "Quintile Absolute Share", MenuRadioButton.Alignment.Horizontal);
            radio_quintileAbsShareTag.Name = "Quintile Absolute Share";

            MenuRadioButton radio_statusTag = new MenuRadioButton(9, "radio_statusTag", "Status", MenuRadioButton.Alignment.Horizontal);
            radio_statusTag.Name = "Status";

            MenuRadioButton radio_commentTag = new MenuRadioButton(10, "radio_CommentTag", "Comment", MenuRadioButton.Alignment.Horizontal);
            radio_commentTag.Name = "Comment";

            // SolveInstance reads the active button through GetActiveInt, and that value selects
            // the case in UpdateTags.
            _tagGrp.AddButton(radio_resProTag);
            _tagGrp.AddButton(radio_unitTag);
            _tagGrp.AddButton(radio_classTag);
            _tagGrp.AddButton(radio_impactTag);
            _tagGrp.AddButton(radio_impactVolTag);
            _tagGrp.AddButton(radio_impactClassTag);
            _tagGrp.AddButton(radio_impactShareTag);
            _tagGrp.AddButton(radio_quintileIntenseTag);
            _tagGrp.AddButton(radio_quintileAbsShareTag);
            _tagGrp.AddButton(radio_statusTag);
            _tagGrp.AddButton(radio_commentTag);

            tag_pnl.AddControl(_tagGrp);

            tag_mnu.AddControl(tag_pnl);

            modelView_unit.AddMenu(tag_mnu);

            // The filter menu holds the class and material dropdowns. Their items come from the
            // input data in UpdateDropDownClass and UpdateDropDownMaterial, not from here.
            GH_ExtendableMenu render_mnu = new GH_ExtendableMenu(1, "render Filter");
            render_mnu.Name = "Render Filter";
            render_mnu.Header = "";
            render_mnu.Expand();

            MenuPanel filter_pnl = new MenuPanel(1, "filter");
            filter_pnl.ShowToolTip = true;
            filter_pnl.Desciption = "Select render filters.";
            filter_pnl.Name = "Filter.";

            MenuStaticText txtFilter = new MenuStaticText();
            txtFilter.Text = "Filter";
            txtFilter.Header = "Choose a filter.";
            filter_pnl.AddControl(txtFilter);

            ////////////////////// Select Class //////////////////////
            _dropDown_class = new MenuDropDown(0, "dropDown_class", "class");
            // Selecting a class sets _activeClassFilter, reapplies the filters and colours, and
            // then reruns the solve.
            _dropDown_class.ValueChanged += new ValueChangeEventHandler(_classDrop__valueChanged);
            _dropDown_class.Header = "Filter for class.\n";
            _dropDown_class.ShowToolTip = true;
            _dropDown_class.Name = "Class";
            _dropDown_class.Desciption = "";
            filter_pnl.AddControl(_dropDown_class);

            ///////////////////// Select Material /////////////////////

            MenuStaticText txtMaterial = new MenuStaticText();
            txtMaterial.Text = "Material";
            txtMaterial.Header = "Filter for material";
            filter_pnl.AddControl(txtMaterial);

            // Selecting a material does the same as the class dropdown, using element full names
            // collected from every construction.
            _dropDown_material = new MenuDropDown(1, "dropDown_material", "material");
            _dropDown_material.ValueChanged += new ValueChangeEventHandler(_materialDrop__valueChanged);
            _dropDown_material.Header = "Filter for material.\n";
            _dropDown_material.ShowToolTip = true;
            _dropDown_material.Name = "Material";
            _dropDown_material.Desciption = "";
            filter_pnl.AddControl(_dropDown_material);

            render_mnu.AddControl(filter_pnl);

            modelView_unit.AddMenu(render_mnu);

            /////////////////////////////// RESULTS VIEW COLOR RADIOOPTIONS ///////////////////////////////
            GH_ExtendableMenu render_mnu_color = new GH_ExtendableMenu(2, "render colors");
            // The colour menu holds two range sliders and a group that picks which result drives
            // the gradient.
            render_mnu_color.Name = "Render Colors";
            render_mnu_color.Header = "Choose a color scheme.";
            render_mnu_color.Expand();
            MenuPanel color_pnl = new MenuPanel(2, "colors");
            color_pnl.ShowToolTip = true;
            color_pnl.Desciption = "Select render color scheme.";
            color_pnl.Name = "Colors";

            MenuStaticText lowerText = new MenuStaticText();
            lowerText.Text = "Lower Result Bound";
            lowerText.Header = "Controls the lower numerical range of displayed colors.\n";

            // Defaults of 0 and 100 match _lowBoundScale and _highBoundScale, a setting that
            // UpdateDisplayColors treats as no rescaling.
            _slider_lowBound = new MenuSlider(0, "low bound", 0.0d, 100, 0.0d, 2);
            _slider_lowBound.Name = "low bound";
            _slider_lowBound.Header = "Change low bound of color range.";

            _slider_lowBound.ValueChanged += new ValueChangeEventHandler(_lowBoundSlider__valueChanged);

            color_pnl.AddControl(lowerText);
            color_pnl.AddControl(_slider_lowBound);

            MenuStaticText upperText = new MenuStaticText();
            upperText.Text = "Upper Result Bound";
            upperText.Header = "Controls the upper numerical range of displayed colors.\n";

            _slider_highBound = new MenuSlider(1, "high bound", 0.0d, 100.0d, 100.0d, 2);
            _slider_highBound.Name = "high bound";
            _slider_highBound.Header = "Change high bound of color range.";

            _slider_highBound.ValueChanged += new ValueChangeEventHandler(_highBoundSlider__valueChanged);

            color_pnl.AddControl(upperText);
            color_pnl.AddControl(_slider_highBound);

            _colorSchemeGrp = new MenuRadioButtonGroup(1, "radiogrp_color");
            _colorSchemeGrp.Direction = MenuRadioButtonGroup.LayoutDirection.Vertical;
            _colorSchemeGrp.ValueChanged += new ValueChangeEventHandler(_colorGrp__valueChanged);
            _colorSchemeGrp.MaxActive = 1;
            // MinActive 1 keeps one scheme chosen, so SolveInstance can read index 0 of the active
            // list.
            _colorSchemeGrp.MinActive = 1;

            // Buttons 0 to 5 map to the cases of UpdateResults. Result Absolute starts active.
            MenuRadioButton radio_resultAbsColored = new MenuRadioButton(0, "radio_resultAbsColor", "Result Absolut", MenuRadioButton.Alignment.Horizontal);
            radio_resultAbsColored.Name = "Result Absolut";

            radio_resultAbsColored.Active = true;

            MenuRadioButton radio_resultVolColor = new MenuRadioButton(1, "radio_resultVolColor", "Result By Volume", MenuRadioButton.Alignment.Horizontal);
            radio_resultVolColor.Name = "Result By Volume";

            MenuRadioButton radio_resultClassColor = new MenuRadioButton(2, "radio_resultVolColor", "Result By Class", MenuRadioButton.Alignment.Horizontal);
            radio_resultClassColor.Name = "Result By Class";

            MenuRadioButton radio_resultShareColor = new MenuRadioButton(3, "radio_resultShareColor", "Result Share", MenuRadioButton.Alignment.Horizontal);
            radio_resultShareColor.Name = "Result Share";

            MenuRadioButton radio_quintileIntensColor = new MenuRadioButton(4, "radio_quintileIntensColor", "Quintile Intensity", MenuRadioButton.Alignment.Horizontal);
            radio_quintileIntensColor.Name = "Quintile Intensity";

            MenuRadioButton radio_QuintileAbsColor = new MenuRadioButton(5, "radio_QuintileAbsColor", "Quintile Absolute Share", MenuRadioButton.Alignment.Horizontal);
            radio_QuintileAbsColor.Name = "Quintile Absolute Share";

            _colorSchemeGrp.AddButton(radio_resultAbsColored);
            _colorSchemeGrp.AddButton(radio_resultVolColor);
            _colorSchemeGrp.AddButton(radio_resultClassColor);
            _colorSchemeGrp.AddButton(radio_resultShareColor);
            _colorSchemeGrp.AddButton(radio_quintileIntensColor);
            _colorSchemeGrp.AddButton(radio_QuintileAbsColor);

            color_pnl.AddControl(_colorSchemeGrp);

            render_mnu_color.AddControl(color_pnl);

            modelView_unit.AddMenu(render_mnu_color);
        }
        #endregion

        #region Event handlers (triggers)

        private void _groupCheck__valueChanged(object sender, EventArgs e)
        {
            setModelProps();
        }

        /// <summary>
        /// Rebuilds the class dropdown from _component_classes with "ALL" first. It keeps the
        /// earlier selection by name rather than by position, so a class that moves in the list
        /// stays selected.
        /// </summary>
        private void UpdateDropDownClass()
        {
            // The earlier selection is read before Clear removes the items.
            string lastname = _dropDown_class.LastValidText;
            _dropDown_class.Clear();
            _dropDown_class.AddItem("ALL", "ALL");
            foreach (string className in _component_classes)
            {
                // Long class names are cut to 20 characters for display, but the full name is
                // stored as the item name that the filter matches.
                string displayName = className.Length <= MAXIMUM_MENU_ITEM_LENGTH ? className : className.Substring(0, MAXIMUM_MENU_ITEM_LENGTH);

                // Duplicates are detected by display text. Two classes that share their first 20
                // characters produce only one item, the first one met.
                if (!_dropDown_class.Items.Exists(item => item.content == displayName))
                {
                    _dropDown_class.AddItem(className, displayName);
                }
            }

            // For example, 3 classes plus "ALL" gives 4 visible rows, and 15 items give 10.
            _dropDown_class.VisibleItemCount = Math.Min(MAXIMUM_MENU_COUNT, _dropDown_class.Items.Count);

            // The selection is only restored when the last chosen index is still within the new
            // item count.
            if (_dropDown_class.Items.Count > _dropDown_class_tempValue)
            {
                List<string> names = _dropDown_class.Items.Select(x => x.name).ToList();
                // Looks up the earlier item name among the new names; IndexOf gives -1 when that
                // name is no longer present.
                int newIndex = names.IndexOf(lastname);
                _dropDown_class.Value = newIndex;
            }
        }

        /// <summary>
        /// Rebuilds the material dropdown like the class dropdown, from the element full names of
        /// all constructions flattened in dictionary order.
        /// </summary>
        private void UpdateDropDownMaterial()
        {
            string lastname = _dropDown_material.LastValidText;
            _dropDown_material.Clear();
            _dropDown_material.AddItem("ALL", "ALL");

            // A material used by several constructions appears once, because of the duplicate
            // check on its display text.
            List<string> allMaterialNames = _element_FullNames.Values.SelectMany(v => v).ToList();
            foreach (string element in allMaterialNames)
            {
                string displayName = element.Length <= MAXIMUM_MENU_ITEM_LENGTH ? element : element.Substring(0, MAXIMUM_MENU_ITEM_LENGTH);

                if (!_dropDown_material.Items.Exists(item => item.content == displayName))
                {
                    _dropDown_material.AddItem(element, displayName);
                }
            }

            _dropDown_material.VisibleItemCount = Math.Min(MAXIMUM_MENU_COUNT, _dropDown_material.Items.Count);

            if (_dropDown_material.Items.Count > _dropDown_material_tempValue)
            {
                List<string> names = _dropDown_material.Items.Select(x => x.name).ToList();
                int newIndex = names.IndexOf(lastname);
                _dropDown_material.Value = newIndex;
            }
        }

        /// <summary>
        /// Stores the slider value as the text height before the tags are rebuilt and the solution
        /// is expired.
        /// </summary>
        private void _displayScaleSlider__valueChanged(object sender, EventArgs e)
        {
            _tagsDisplayScale = (sender as MenuSlider).Value;
            UpdateTags();
            setModelProps();
        }

        private void _tagGrp__valueChanged(object sender, EventArgs e)
        {
            setModelProps();
        }

        private void _colorGrp__valueChanged(object sender, EventArgs e)
        {
            setModelProps();
        }

        /// <summary>
        /// Both bound sliders recolour at once from the stored display values, then rerun the
        /// solve, which recolours again.
        /// </summary>
        private void _lowBoundSlider__valueChanged(object sender, EventArgs e)
        {
            _lowBoundScale = (sender as MenuSlider).Value;
            UpdateDisplayColors();
            setModelProps();
        }
        private void _highBoundSlider__valueChanged(object sender, EventArgs e)
        {
            _highBoundScale = (sender as MenuSlider).Value;
            UpdateDisplayColors();
            setModelProps();
        }
        /// <summary>
        /// Turns the chosen dropdown item into the active class filter by looking up its full name
        /// in _component_classes.
        /// </summary>
        private void _classDrop__valueChanged(object sender, EventArgs e)
        {
            MenuDropDown menu = (MenuDropDown)sender;
            // Item names hold the full class text, while the visible content may be cut to 20
            // characters.
            string activeMenuEntry = menu.Items[menu.Value].name;
            _dropDown_class_tempValue = menu.Value;
            _activeClassFilter = _component_classes.Find(str => str.Equals(activeMenuEntry));
            // Shows the active class as the dropdown's description.
            menu.Desciption = _activeClassFilter;
            // Filters must run before colours, because UpdateDisplayColors reads
            // _component_drawActivity for each construction.
            UpdateFilters();
            UpdateDisplayColors();
            setModelProps();
        }

        private void _materialDrop__valueChanged(object sender, EventArgs e)
        {
            MenuDropDown menu = (MenuDropDown)sender;
            _dropDown_material_tempValue = menu.Value;

            List<string> allMaterialNames = _element_FullNames.Values.SelectMany(v => v).ToList();
            // Matches the chosen item name against all element full names. "ALL" finds none and
            // leaves the filter null, which UpdateFilters ignores because the value is 0.
            _activeMaterialFilter = allMaterialNames.Find(str => str.Equals(menu.Items[menu.Value].name));

            menu.Desciption = _activeMaterialFilter;
            UpdateFilters();
            UpdateDisplayColors();
            setModelProps();
        }
        #endregion

        #region Solve algorithm (job)
        // solve algorithm!
        protected override void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit)
        {
            // update the display tags
            if (_tagGrp.GetPattern().Contains(true))
            {
                // The tag pattern is read on every solve, so turning a tag button on or off takes
                // effect after the solution expires.
                _hasTags = true;
                // With MaxActive 1, the first active index is the single chosen tag type.
                _activeTagIndex = _tagGrp.GetActiveInt()[0];
            }
            else
            {
                _hasTags = false;
                _activeTagIndex = -1;
            }

            // update the color scheme
            _activeColorSchemeIndex = _colorSchemeGrp.GetActiveInt()[0];


            // input data
            List<Color> customCols = new List<Color>();

            // The input is read as a tree and flattened, so branch structure plays no part in the
            // result.
            GH_Structure<GH_SeltaDex> lcaInput;

            // With no input or an empty tree, every per-construction list and dictionary is
            // cleared. The output is left unset and the preview draws nothing.
            if (!DA.GetDataTree(0, out lcaInput) || lcaInput.DataCount == 0)
            {
                // Because _displayValues refers to one of the cleared result lists, it empties as
                // well, and the draw loops compare two counts of zero.
                _component_ids.Clear();
                _component_units.Clear();
                _component_geometry.Clear();
                _component_classes.Clear();
                _component_comment.Clear();
                _component_status.Clear();
                _component_resultAbsolute.Clear();
                _component_resultByVolume.Clear();
                _component_resultByClass.Clear();
                _component_resultShare.Clear();
                _component_intensityQuintile.Clear();
                _component_absoluteShareQuintile.Clear();
                _dic_resultByClass.Clear();
                _component_resultbyclass.Clear();
                _element_ids.Clear();
                _element_searchStrings.Clear();
                _element_FullNames.Clear();
                _element_MaterialNames.Clear();
                _element_SubTypes.Clear();
                _element_areas.Clear();
                _component_drawActivity.Clear();
                _displayTags.Clear();
            }
            else
            {
                // Each item is cast with "as", which gives null for any item that is not a
                // GH_SeltaDex; the next check catches those nulls.
                List<GH_SeltaDex> inputList = lcaInput.AllData(false).Select(obj => obj as GH_SeltaDex).ToList();

                // A single item that is not a GH_SeltaDex rejects the whole input, and the
                // previous state is kept.
                if (inputList.Any(x => x == null) || inputList.Count == 0)
                {
                    // The warning leaves all lists from the previous valid solve in place, so the
                    // viewport keeps its last colours.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide valid LCA Components.");
                }
                else
                {
                    // A Value that is not a Construction becomes null in this list.
                    _lca_components = inputList.Select(lca => lca.Value as Construction).ToList();

                    // If no construction has a positive ResultAbsolute, the solve stops here. The
                    // output is not written, and the gradient, lists and colours from the last run
                    // are kept.
                    if (!_lca_components.Any(x => x.ResultAbsolute > 0))
                    {
                        return;
                    }

                    // get Color data and count
                    DA.GetDataList(1, customCols);

                    // Three or more colours define a custom gradient; with two or fewer the
                    // default gradient is used.
                    if (customCols.Count > 2)
                    {
                        _gradient = new ColorGradient(customCols);
                    }
                    else
                    {
                        _gradient = new ColorGradient(); //default gradient
                    }



                    // Every per-construction collection is emptied before refilling, so entries
                    // from earlier inputs never mix with new ones.
                    _component_ids.Clear();
                    _component_units.Clear();
                    _component_geometry.Clear();
                    _component_classes.Clear();
                    _component_comment.Clear();
                    _component_status.Clear();
                    _component_resultAbsolute.Clear();
                    _component_resultByVolume.Clear();
                    _component_resultByClass.Clear();
                    _component_resultShare.Clear();
                    _component_intensityQuintile.Clear();
                    _component_absoluteShareQuintile.Clear();
                    _dic_resultByClass.Clear();
                    _component_resultbyclass.Clear();
                    _element_ids.Clear();
                    _element_searchStrings.Clear();
                    _element_FullNames.Clear();
                    _element_MaterialNames.Clear();
                    _element_SubTypes.Clear();
                    _element_areas.Clear();
                    _component_drawActivity.Clear();
                    _displayTags.Clear();

                    for (int i = 0; i < _lca_components.Count; i++)
                    {
                        //check if geometry is valid
                        var component = _lca_components[i];
                        if (component.GeometryBase == null)
                        {
                            // Parts without geometry are left out of every per-part list, and out
                            // of _lca_components after this loop, so index i is the same part in
                            // all of them.
                            continue;
                        }

                        // These Adds run in the same order for each construction, which keeps all
                        // the lists parallel.
                        _component_ids.Add(component.Id);
                        _component_units.Add(component.ComponentUnits);
                        _component_geometry.Add(component.GeometryBase);
                        Debug.WriteLine($"DEBUG: geometry = {component.GeometryBase.ObjectType}");

                        _component_classes.Add(component.Class);
                        // A null comment becomes "-", so the comment tag shows a visible
                        // placeholder.
                        string text_comment = component.Comment == null ? "-" : component.Comment;
                        _component_comment.Add(text_comment);
                        _component_status.Add(component.Status);
                        _component_resultAbsolute.Add(component.ResultAbsolute);
                        _component_resultByVolume.Add(component.ResultByVolume);
                        _component_resultShare.Add(component.ResultShare);
                        _component_intensityQuintile.Add(component.IntensityQuintile);
                        _component_absoluteShareQuintile.Add(component.AbsoluteShareQuintile);

                        // Sums ResultAbsolute per class. For example, two "Wall" parts with 100
                        // and 50 give Wall a total of 150.
                        if (!_dic_resultByClass.ContainsKey(component.Class))
                        { _dic_resultByClass.Add(component.Class, component.ResultAbsolute); }
                        else
                        { _dic_resultByClass[component.Class] += component.ResultAbsolute; }

                        // Every construction starts visible. UpdateFilters later turns off the
                        // ones the active dropdowns exclude.
                        _component_drawActivity.Add(true);

                        List<string> elementIds = new List<string>();
                        List<string> elementSearchStrings = new List<string>();
                        List<string> elementFullNames = new List<string>();
                        List<string> elementMatNames = new List<string>();
                        List<string> elementSubTypes = new List<string>();
                        List<string> elementAreas = new List<string>();

                        // For each element of the construction, one entry per element goes into
                        // each of the six lists.
                        foreach (var element in component.Elements)
                        {
                            var lca = element.Resource;
                            elementIds.Add(lca.Id);
                            elementSearchStrings.Add(lca.SearchString);
                            elementFullNames.Add(lca.FullName);

                            // The short material name is cut to 20 characters and is what the
                            // Material tag shows.
                            string text_matName = lca.FullName.Length > MAXIMUM_MENU_ITEM_LENGTH ? lca.FullName.Substring(0, MAXIMUM_MENU_ITEM_LENGTH) : lca.FullName;
                            elementMatNames.Add(text_matName);

                            elementSubTypes.Add(lca.SubType);
                            elementAreas.Add(lca.Area);
                        }

                        // Construction Ids must be unique across the input, because Dictionary.Add
                        // throws on a repeated key.
                        _element_ids.Add(component.Id, elementIds);
                        _element_searchStrings.Add(component.Id, elementSearchStrings);
                        _element_FullNames.Add(component.Id, elementFullNames);
                        _element_MaterialNames.Add(component.Id, elementMatNames);
                        _element_SubTypes.Add(component.Id, elementSubTypes);
                        _element_areas.Add(component.Id, elementAreas);
                    }
                    _lca_components.RemoveAll(x => x.GeometryBase == null);

                    // Gives each construction its class total. In the example above, both Wall
                    // parts get 150, so the By Class scheme colours them alike.
                    for (int i = 0; i < _lca_components.Count; i++)
                        _component_resultbyclass.Add(_dic_resultByClass[_lca_components[i].Class]);

                    // UpdateResults takes Min and Max of the chosen list, and LINQ throws on an
                    // empty list, so it only runs when results exist.
                    if (_component_resultAbsolute.Count > 0)
                        UpdateResults();

                    // Order matters here: the dropdowns are rebuilt first from the fresh class
                    // and name lists (so a selection read from a saved definition is found),
                    // filters set draw activity before colours read it, colours need the bounds
                    // from UpdateResults, and the filtered output is built from draw activity.
                    UpdateDropDownClass();
                    UpdateDropDownMaterial();
                    UpdateTags();
                    UpdateFilters();
                    UpdateDisplayColors();
                    UpdateComponents();

                    // The output carries only constructions that pass the class and material
                    // filters.
                    DA.SetDataList(0, _lca_components_filtered);
                }
            }

        }
        #endregion

        #region draw methods

        /// <summary>
        /// Linear remapping from one range to another. For example, Map(5, 0, 10, 100, 200) gives
        /// 100 + 5 * 100 / 10 = 150.
        /// </summary>
        private double Map(double t, double min, double max, double minTarget, double maxTarget)
        {
            return minTarget + (t - min) * (maxTarget - minTarget) / (max - min);
        }

        /// <summary>
        /// Sets _component_drawActivity[i] for each construction from the two dropdown values,
        /// where 0 means "ALL". It uses full class and material names, and indexes by construction
        /// Id into _element_FullNames.
        /// </summary>
        void UpdateFilters()
        {

            for (int i = 0; i < _lca_components.Count; i++)
            {
                // Class only: a construction is visible when its class equals the active class
                // filter exactly.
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

                // Material only: a construction is visible when any of its element full names
                // equals the active material.
                if (_dropDown_class.Value == 0 && _dropDown_material.Value != 0)
                {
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

                // Both filters: a construction is visible only if it matches the class and also
                // contains the material.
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

                // Both dropdowns on "ALL" make everything visible again, as long as the class
                // dropdown has items.
                if (_dropDown_class.Items.Count > 0 && _dropDown_class.Value == 0 && _dropDown_material.Value == 0)
                {
                    _component_drawActivity[i] = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds _displayTags for the active tag type from the per-construction lists. Each case
        /// gives one string per construction, except case 5, which gives one per class. It ends by
        /// refreshing the text height from the scale slider.
        /// </summary>
        void UpdateTags()
        {
            if (_hasTags)
            {
                switch (_activeTagIndex)
                {
                    case 0:
                        //Material
                        _displayTags.Clear();

                        // Iterates the dictionary in its stored order, which is the order the
                        // constructions were added in SolveInstance.
                        foreach (var matNames in _element_MaterialNames)
                        {
                            string matTag = "";
                            if (matNames.Value.Count > 1)
                            {
                                // Several elements become numbered lines. For example, two
                                // elements A and B give "Item-01: A" and "Item-02: B" on separate
                                // lines.
                                matTag = String.Join("\n", matNames.Value.Select((v, i) => $"Item-{i + 1:00}: {v}").ToArray());
                            }
                            else
                            {
                                // A construction with one element is tagged with that element's
                                // name alone.
                                matTag = matNames.Value.First();
                            }

                            _displayTags.Add(matTag);
                        }
                        break;

                    // Cases 1 to 10 copy or format a whole list with ToList, so later edits to
                    // _displayTags in the preview do not touch the source lists.
                    case 1:
                        //unit
                        _displayTags = _component_units.ToList();
                        break;

                    case 2:
                        //class
                        _displayTags = _component_classes.ToList();
                        break;

                    // Absolute results are rounded to whole numbers. The numeric cases use the
                    // current culture's ToString.
                    case 3:
                        //result absolute
                        _displayTags = _component_resultAbsolute.Select(dbl => Math.Round(dbl, 0).ToString()).ToList();
                        break;

                    case 4:
                        //result volume
                        _displayTags = _component_resultByVolume.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        break;

                    // Tags one entry per class in the invariant culture's exponential format with
                    // two decimals. For example, a total of 1500 is written as 1.50e+003 under
                    // "Class Wall".
                    case 5:
                        //result total
                        _displayTags = _dic_resultByClass.Select(x => "Class " + x.Key + Environment.NewLine + x.Value.ToString("e2", CultureInfo.InvariantCulture)).ToList();
                        break;

                    case 6:
                        //result share
                        _displayTags = _component_resultShare.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        break;

                    // Quintile tags are rounded to two decimals like the other ratio results.
                    case 7:
                        _displayTags = _component_intensityQuintile.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        break;

                    case 8:
                        _displayTags = _component_absoluteShareQuintile.Select(dbl => Math.Round(dbl, 2).ToString()).ToList();
                        break;

                    case 9:
                        //status
                        _displayTags = _component_status.ToList();
                        break;

                    case 10:
                        //comment
                        _displayTags = _component_comment.ToList();
                        break;

                    default:
                        break;
                }
            }

            // Reads the slider directly, so the scale is current even when UpdateTags is called
            // from SolveInstance rather than from the slider handler.
            _tagsDisplayScale = _slider_tagsDisplayScale.Value;
        }

        /// <summary>
        /// Points _displayValues at the result list of the active colour scheme and sets the bounds
        /// of the gradient from it. An unknown index keeps the previous list.
        /// </summary>
        void UpdateResults()
        {
            switch (_activeColorSchemeIndex)
            {
                case 0:
                    //result absolute
                    _displayValues = _component_resultAbsolute;
                    break;

                case 1:
                    //result by volume
                    _displayValues = _component_resultByVolume;
                    break;
                case 2:
                    //result by Class
                    _displayValues = _component_resultbyclass;
                    break;

                case 3:
                    //result share
                    _displayValues = _component_resultShare;
                    break;

                case 4:
                    //intensity quintile
                    _displayValues = _component_intensityQuintile;
                    break;
                case 5:
                    //absolute share quintile
                    _displayValues = _component_absoluteShareQuintile;
                    break;

                default:
                    break;
            }

            // When all values are equal, the low bound drops to 0 so the range is not empty. For
            // example, values 5, 5, 5 give bounds 0 and 5, and every part maps to the top of the
            // gradient.
            _lowBound = _displayValues.Min() == _displayValues.Max() ? 0 : _displayValues.Min();

            _highBound = _displayValues.Max();
        }
        /// <summary>
        /// Builds one colour per display value. Filtered-out constructions get the inactive grey,
        /// the rest a gradient colour. The result lines up with _component_geometry by index.
        /// </summary>
        void UpdateDisplayColors()
        {
            _display_colors.Clear();

            for (int i = 0; i < _displayValues.Count; i++)
            {
                double value = _displayValues[i];

                // Quintile schemes (indices 4 and 5) are the only ones that get inverted here.
                if (_activeColorSchemeIndex > 3)  //invert quintile values
                {
                    // Quintile schemes (indices 4 and 5) are flipped within the bounds found in
                    // UpdateResults, so that the lowest quintile lands at the high end of the
                    // gradient, e.g. with quintiles 2 to 5, 2 becomes 5 and 5 becomes 2.
                    value = _lowBound + _highBound - value;
                }

                // Clamping keeps the value inside the bounds before remapping.
                if (value < _lowBound) value = _lowBound;
                if (value > _highBound) value = _highBound;

                // At the default slider settings of 0 and 100 the value is left as it is.
                // Otherwise the full range is squeezed into the slider band of the bounds.
                if (_lowBoundScale != 0 || _highBoundScale != 100)
                {
                    // For example, bounds 10 to 110 with sliders 20 and 80 give lowScale 30 and
                    // highScale 90. A value of 110 then maps to 90, whose normalised value is 0.8.
                    double lowScale = Map(_lowBoundScale, 0, 100, _lowBound, _highBound);
                    double highScale = Map(_highBoundScale, 0, 100, _lowBound, _highBound);
                    value = Map(value, _lowBound, _highBound, lowScale, highScale);
                }

                // Turns the value into a gradient parameter from 0 to 1 between the bounds.
                double normVal = Map(value, _lowBound, _highBound, 0, 1);

                var col = _gradient.QueryColorAtNormalizedParameter(normVal);
                // The gradient colour is still computed for inactive parts, but it is replaced by
                // grey.
                _display_colors.Add(_component_drawActivity[i] ? col : _col_inactive);
            }
        }

        /// <summary>
        /// Collects the constructions whose draw activity is true, in input order, into the output
        /// list.
        /// </summary>
        void UpdateComponents()
        {
            _lca_components_filtered.Clear();

            for (int i = 0; i < _component_drawActivity.Count; i++)
                if (_component_drawActivity[i])
                    _lca_components_filtered.Add(_lca_components[i]);
        }

        #endregion

        #region set properties

        /// <summary>
        /// Expiring the solution with a redraw makes Grasshopper call SolveInstance again, so every
        /// state change from a widget handler is recomputed there.
        /// </summary>
        protected void setModelProps()
        {
            ExpireSolution(true);
        }

        #endregion

        #region 3d preview methods

        /// <summary>
        /// Draws the edges of each construction in its display colour. Breps and meshes are drawn
        /// as they are, and surfaces are converted to breps first.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // The count check ensures there is a colour for each geometry index before the loop
            // reads _display_colors[i].
            if (_displayValues.Count == _component_geometry.Count)
            {
                for (int i = 0; i < _component_geometry.Count; i++)
                {
                    var geo = _component_geometry[i];

                    if (geo == null)
                        continue;

                    if (geo is Brep)
                        args.Display.DrawBrepWires((Brep)geo, _display_colors[i]);
                    else if (geo is Surface)
                        args.Display.DrawBrepWires(((Surface)geo).ToBrep(), _display_colors[i]);
                    else if (geo is Mesh)
                        args.Display.DrawMeshWires((Mesh)geo, _display_colors[i]);
                }

                // The base wire drawing only runs inside the guarded branch.
                base.DrawViewportWires(args);
            }
        }

        /// <summary>
        /// Shades each visible construction with its colour, then draws tags with leader lines at
        /// the centres of the visible parts.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {

            if (_displayValues.Count == _component_geometry.Count)
                for (int i = 0; i < _component_geometry.Count; i++)
                {
                    // Parts whose colour is the inactive grey are skipped, so filtered
                    // constructions show only as grey wires.
                    if (_display_colors[i] == _col_inactive) { continue; }

                    // A new material is made for each part, with two-sided diffuse colour and 30
                    // percent transparency, so overlapping parts stay visible.
                    var display_mat = new DisplayMaterial();

                    display_mat.Diffuse = _display_colors[i];
                    display_mat.BackDiffuse = _display_colors[i];
                    display_mat.IsTwoSided = true;
                    display_mat.Transparency = 0.3;
                    display_mat.BackTransparency = 0.3;

                    var geo = _component_geometry[i];

                    if (geo == null)
                        continue;

                    if (geo is Brep)
                        args.Display.DrawBrepShaded((Brep)geo, display_mat);
                    else if (geo is Surface)
                        args.Display.DrawBrepShaded(((Surface)geo).ToBrep(), display_mat);
                    else if (geo is Mesh)
                        args.Display.DrawMeshShaded((Mesh)geo, display_mat);
                }

            // Point tag display
            if (_hasTags)
            {
                // point3Ds gets one anchor per tag that will be drawn. classPts groups anchors by
                // class for the class result tags.
                List<Point3d> point3Ds = new List<Point3d>();
                Dictionary<string, List<Point3d>> classPts = new Dictionary<string, List<Point3d>>();

                // filter displayTag
                // add points into dictionary
                List<string> intialTags = _displayTags.ToList();

                // Snapshots the tags first, because the loop removes entries from _displayTags
                // while drawing and the list is restored at the end.
                List<string> dicTags = new List<string>();
                int removedCount = 0;

                // Walks the constructions in order, matching tags to anchors as it goes.
                for (int i = 0; i < _component_geometry.Count; i++)
                {
                    if (!_component_drawActivity[i])
                    {
                        if (_activeTagIndex != 5)   // do not change tag number with class total result dislplay activate
                        {
                            // Keeps the tags aligned with point3Ds. For example, with tags [a, b,
                            // c] and part 1 hidden, b is removed, leaving [a, c] for the anchors
                            // of parts 0 and 2.
                            _displayTags.RemoveAt(i - removedCount);
                            removedCount += 1;
                        }

                        continue;
                    }

                    var geo = _component_geometry[i];

                    if (geo == null)
                        continue;

                    // The anchor stays Unset for geometry that is not a Brep, Surface or Mesh.
                    Point3d tagPt = Point3d.Unset;

                    if (geo is Brep)
                        tagPt = Centerpoint((Brep)geo);
                    else if (geo is Surface)
                        tagPt = Centerpoint(((Surface)geo).ToBrep());
                    else if (geo is Mesh)
                        tagPt = Centerpoint((Mesh)geo);

                    // In class mode the anchors are grouped by class, and one per class is picked
                    // later. In other modes each visible part adds its own anchor.
                    if (_activeTagIndex == 5)
                    {
                        if (!classPts.ContainsKey(_component_classes[i]))
                        {
                            classPts.Add(_component_classes[i], new List<Point3d>());
                        }
                        classPts[_component_classes[i]].Add(tagPt);
                    }
                    else
                    {
                        point3Ds.Add(tagPt);
                    }
                }

                // For class result => Find point away from other points  
                if (_activeTagIndex == 5)
                {
                    List<string> classList;

                    // Picks one anchor per class, in dictionary order, spreading the tags apart.
                    // Each class after the first takes the point whose nearest already chosen
                    // anchor is farthest away.
                    foreach (string className in classPts.Keys)
                    {
                        // The first class has nothing to keep away from, so its first point is
                        // used.
                        if (point3Ds.Count == 0)
                        {
                            point3Ds.Add(classPts[className][0]);
                        }
                        else
                        {
                            List<double> distForEachPt = new List<double>();

                            // Finds, for each candidate point, the distance to the nearest anchor
                            // already chosen.
                            for (int k = 0; k < classPts[className].Count; k++)
                            {
                                double dist = double.MaxValue;

                                for (int j = 0; j < point3Ds.Count; j++)
                                {
                                    double currDist = classPts[className][k].DistanceTo(point3Ds[j]);

                                    if (currDist < dist)
                                    {
                                        dist = currDist;
                                    }
                                }

                                distForEachPt.Add(dist);
                            }

                            // For example, with one anchor at the origin and candidates at (1,0,0)
                            // and (5,0,0), the nearest distances are 1 and 5, so (5,0,0) is taken.
                            var newPt = classPts[className][distForEachPt.IndexOf(distForEachPt.Max())];
                            point3Ds.Add(newPt);
                        }
                    }

                    // The class names in the same order that UpdateTags used to build the case 5
                    // tags, so a class's position in this list is its tag index.
                    classList = _dic_resultByClass.Keys.Select(x => x.ToString()).ToList();

                    // Only classes that received a point in classPts keep their tag, taken in the
                    // order of classPts, which is the order their points were placed in, so
                    // point3Ds and _displayTags end up the same length and order.
                    foreach (string className in classPts.Keys)
                    {
                        dicTags.Add(_displayTags[classList.IndexOf(className)]);
                    }

                    // From here on the class tags line up with the chosen class anchors.
                    _displayTags = dicTags;
                }

                // Draws each tag as a leader line and text. An empty tag string leaves that anchor
                // undrawn.
                for (int i = 0; i < point3Ds.Count; i++)
                {
                    if (_displayTags[i] == "")
                    {
                        continue;
                    }

                    // 3D-tag with arrow
                    args.Display.EnableDepthTesting(false);

                    Plane frame;
                    // The near plane of the view frustum gives axes that follow the camera, so
                    // leaders and text face the viewer whatever the view angle.
                    args.Viewport.GetFrustumNearPlane(out frame);
                    // The leader runs up and to the right along the screen diagonal, then turns
                    // horizontal.
                    Vector3d VertDir = Vector3d.Add(frame.XAxis, frame.YAxis);
                    Vector3d HoriDir = frame.XAxis;

                    // Lengths are in model units. The diagonal of the two unit axes is about 1.41
                    // long, so the first leg is about 0.57 and the second 0.2.
                    VertDir *= 0.4;
                    HoriDir *= 0.2;

                    Point3d vertEndPt = Point3d.Add(point3Ds[i], VertDir);
                    Point3d horiEndPt = Point3d.Add(vertEndPt, HoriDir);

                    Line lineOne = new Line(point3Ds[i], vertEndPt);
                    Line lineTwo = new Line(vertEndPt, horiEndPt);

                    args.Display.DrawLine(lineOne, Color.Black);
                    args.Display.DrawLine(lineTwo, Color.Black);

                    // Marks the anchor point itself in black.
                    args.Display.DrawPoint(point3Ds[i], PointStyle.ActivePoint, 2, Color.Black);

                    // The text starts at the end of the leader, left-aligned and vertically
                    // centred on it, with height _tagsDisplayScale.
                    frame.Origin = horiEndPt;
                    args.Display.Draw3dText(_displayTags[i], Color.Black, frame, _tagsDisplayScale, "Arial", false, false, TextHorizontalAlignment.Left, TextVerticalAlignment.Middle);

                    // Depth testing was turned off for this tag so it draws over the geometry, and
                    // it is turned back on after each tag.
                    args.Display.EnableDepthTesting(true);
                }

                // Restores the full tag list, so the next redraw starts again from one tag per
                // construction or per class.
                _displayTags = intialTags;
            }

            base.DrawViewportMeshes(args);
        }

        /// <summary>
        /// Returns the average of the brep's vertex locations. It is a vertex average, not an area
        /// or volume centroid, so it can move toward regions with more vertices.
        /// </summary>
        public Point3d Centerpoint(Brep brep)
        {
            Point3d v = Point3d.Origin;

            for (int i = 0; i < brep.Vertices.Count; ++i)
            {
                // Each vertex is divided by the count before adding. For example, the 8 corners of
                // a box from (0,0,0) to (2,2,2) average to (1,1,1).
                v += brep.Vertices[i].Location / brep.Vertices.Count;
            }

            return v;
        }

        /// <summary>
        /// Averages the mesh vertices the same way. An empty mesh returns the origin, since the
        /// loop body never runs.
        /// </summary>
        public Point3d Centerpoint(Mesh mesh)
        {
            Point3d v = Point3d.Origin;
            foreach (Point3f vert in mesh.Vertices)
            {
                // Mesh vertices are single-precision Point3f, so each one is converted to Point3d
                // before the division.
                v += new Point3d(vert.X, vert.Y, vert.Z) / mesh.Vertices.Count;
            }
            return v;
        }

        #endregion

        #region vise menu methods

        /// <summary>
        /// Bakes every construction's geometry into the Rhino document with its current display
        /// colour as the object colour. Filtered parts are baked too, in grey.
        /// </summary>
        public override void BakeGeometry(Rhino.RhinoDoc doc, ObjectAttributes attr, List<Guid> obj_ids)
        {
            for (int i = 0; i < _component_geometry.Count; i++)
            {
                // The incoming attributes are replaced for each part, so only the colour set here
                // is applied.
                attr = new ObjectAttributes();
                attr.ColorSource = ObjectColorSource.ColorFromObject;
                // The colour index matches the geometry index, so a solve must have filled
                // _display_colors before baking.
                attr.ObjectColor = _display_colors[i];
                // The id stays empty when the geometry type is not one of the three that are
                // added, and such a part adds no id.
                Guid id = Guid.Empty;
                var geo = _component_geometry[i];

                if (geo == null)
                    continue;

                if (geo is Brep)
                    id = doc.Objects.AddBrep((Brep)geo, attr);
                else if (geo is Surface)
                    id = doc.Objects.AddBrep(((Surface)geo).ToBrep(), attr);
                else if (geo is Mesh)
                    id = doc.Objects.AddMesh((Mesh)geo, attr);

                // Only ids of objects that were actually added are reported back to Grasshopper.
                if (id != Guid.Empty)
                    obj_ids.Add(id);
            }
        }

        #endregion


        #region properties

        /// <summary>
        /// Toolbar icon from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return Resources.VisualizeResults; } }

        /// <summary>
        /// Grasshopper identifies this component type by this fixed Guid, and saved definitions
        /// refer to it.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("ff98aa3c-7d48-43ef-a826-e3dfdc91c623"); } }

        /// <summary>
        /// Places the component in the third section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        #endregion

        /// <summary>
        /// Builds the help page for this component from its name and description, with a link to
        /// the configured help address.
        /// </summary>
        protected override string HtmlHelp_Source()
        {
            GH_HtmlFormatter htmlFormatter = new GH_HtmlFormatter(this);
            htmlFormatter.Title = Name;
            htmlFormatter.Description = "<p>" + Description + "<br><br><br><b>More information in Customer Support Center:</b></p>";
            htmlFormatter.WebPageURI = SeltaDex.Utilities.Server.HelpURL;
            return htmlFormatter.HtmlFormat();
        }
    }
}
