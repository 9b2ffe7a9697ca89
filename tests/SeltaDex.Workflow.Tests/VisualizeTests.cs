/*
 * Exercises the results visualizer on three fixed constructions. The tests cover how each colour
 * scheme ranks them, how the bound sliders narrow the gradient, and how class and material filters
 * change preview, tags, bake and output. A last test checks that a construction without geometry
 * changes none of these. The constructor loads the constructions into input 0 and computes once;
 * each test then changes menu widgets and reads the effect through Preview, the recorded viewport
 * draw calls, or Shaded, the shaded brep colours. Shown captures preview, bake and output under
 * three filter states, so whole runs can be compared as lists of strings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using SeltaDex.GUI;
using SeltaDex.LCA;
using SeltaDex.UIWidgets;
using Xunit;

namespace SeltaDex.Workflow.Tests
{
    public class VisualizeTests : WorkflowTest
    {
        /// <summary>
        /// One component per test, since xUnit builds a new instance of the class for every test.
        /// </summary>
        readonly Component_VisualizeResults_GUI _visualize = new Component_VisualizeResults_GUI();

        /// <summary>
        /// Constructions as Run LCA gives them: A: slab, 900 kg CO2e (10/unit, share 48, quintiles 1/5);
        /// B: roof, 500 (50/unit, 26, 3/1); C: roof, 450 (20/unit, 24, 5/3). By class the roofs (950) are above the slab (900).
        /// </summary>
        public VisualizeTests()
        {
            // A, B and C sit on unit boxes at x = 0, 2 and 4; their results are set by hand, so
            // the numbers in the summary above are exactly what the visualizer reads.
            Construction a = Con("res-concrete-c30", "m3", 90, "SLAB", 0), b = Con("res-mineral-wool", "m2", 10, "ROOF", 1), c = Con("res-timber-clt", "m3", 22.5, "ROOF", 2);
            (a.ResultAbsolute, a.ResultByVolume, a.ResultShare, a.AbsoluteShareQuintile, a.IntensityQuintile) = (900, 10, 48, 1, 5);
            (b.ResultAbsolute, b.ResultByVolume, b.ResultShare, b.AbsoluteShareQuintile, b.IntensityQuintile) = (500, 50, 26, 3, 1);
            (c.ResultAbsolute, c.ResultByVolume, c.ResultShare, c.AbsoluteShareQuintile, c.IntensityQuintile) = (450, 20, 24, 5, 3);
            foreach (Construction construction in new[] { a, b, c })
                _visualize.Params.Input[0].AddVolatileData(P0, -1, construction);
            _visualize.ComputeData();
        }

        List<DrawCall> Preview()
        {
            var args = new GH_PreviewArgs();
            _visualize.DrawViewportMeshes(args);
            return args.Display.Drawn;
        }

        /// <summary>
        /// The tests index this list as A, B, C.
        /// </summary>
        List<int> Shaded() => Preview().Where(d => d.Method == "DrawBrepShaded").Select(d => d.Color.ToArgb()).ToList();

        [Fact]
        public void Results_are_coloured_tagged_previewed_and_baked()
        {
            _visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_tags").Pick(2);

            Assert.Equal(3, _visualize.Params.Output[0].VolatileDataCount);
            // By default A, the highest at 900, is red, C, the lowest at 450, is green, and B at
            // 500 lies between, close to green.
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.FromArgb(56, 156, 0).ToArgb(), Color.Green.ToArgb() }, Shaded());
            Assert.Equal(new[] { "SLAB", "ROOF", "ROOF" }, Preview().Where(d => d.Method == "Draw3dText").Select(d => d.Text));
            var ids = new List<Guid>();
            _visualize.BakeGeometry(RhinoDoc.ActiveDoc, ids);
            // Baked objects must carry the same colours as the preview, in the same order.
            Assert.Equal(Shaded(), ids.Select(id => RhinoDoc.ActiveDoc.Objects.FindId(id).Attributes.ObjectColor.ToArgb()));
        }

        [Theory]
        [InlineData(0, "A")]
        [InlineData(1, "B")]
        [InlineData(2, "BC")]
        [InlineData(3, "A")]
        [InlineData(4, "B")]
        [InlineData(5, "A")]
        public void Each_colour_scheme_gives_red_to_its_highest_value(int scheme, string red)
        {
            // Scheme 2 is the only one with two reds: both roofs share their class total of 950,
            // above the slab's 900. Schemes 3 and 4 give red to the construction whose quintile is
            // 1, A and B respectively.
            _visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_color").Pick(scheme);

            List<int> colours = Shaded();
            // Collects the names whose colour is red, giving for example "BC" when B and C are
            // red.
            Assert.Equal(red, string.Concat("ABC".Where((name, i) => colours[i] == Color.Red.ToArgb())));
        }

        [Fact]
        public void Quintiles_that_do_not_span_one_to_five_still_get_a_colour_each()
        {
            List<Construction> inputs = _visualize.Params.Input[0].VolatileData.AllData(true).Select(g => (Construction)g.ScriptVariable()).ToList();
            (inputs[0].IntensityQuintile, inputs[1].IntensityQuintile, inputs[2].IntensityQuintile) = (2, 4, 5);
            // Recomputes so the new quintiles 2, 4 and 5 are read; with no quintile 1 present, A
            // must still be red and all three colours must differ.
            _visualize.ComputeData();

            _visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_color").Pick(4);

            List<int> colours = Shaded();
            Assert.Equal(3, colours.Distinct().Count());
            Assert.Equal(Color.Red.ToArgb(), colours[0]);
        }

        [Fact]
        public void The_bound_sliders_squeeze_the_colours_into_part_of_the_gradient()
        {
            // With both bounds at 50 the gradient narrows to its middle, so every construction is
            // drawn pure yellow.
            _visualize.FindWidget<MenuSlider>("low bound").Pick(50);
            _visualize.FindWidget<MenuSlider>("high bound").Pick(50);

            Assert.All(Shaded(), colour => Assert.Equal(Color.FromArgb(255, 255, 0).ToArgb(), colour));
        }

        [Fact]
        public void Class_and_material_filters_grey_out_the_other_constructions_and_leave_them_out_of_the_output()
        {
            MenuDropDown classes = _visualize.FindWidget<MenuDropDown>("Class"), materials = _visualize.FindWidget<MenuDropDown>("Material");
            // Classes are listed in order of first appearance after ALL, so item 2 is ROOF.
            Assert.Equal(new[] { "ALL", "SLAB", "ROOF" }, classes.Items.Select(i => i.name));

            classes.Pick(2);
            Assert.Equal(new[] { "ROOF", "ROOF" }, Output<Construction>(_visualize).Select(c => c.Class));
            Assert.Equal(2, Shaded().Count);
            var wires = new GH_PreviewArgs();
            // Constructions hidden by a filter are still drawn as wires, and the first wire drawn
            // must be dim grey.
            _visualize.DrawViewportWires(wires);
            Assert.Equal(Color.DimGray.ToArgb(), wires.Display.Drawn[0].Color.ToArgb());

            // The material filter acts within the class filter: of the two roofs, only C, timber
            // at 450, remains.
            materials.Pick(materials.Items.FindIndex(i => i.name == "Cross-laminated timber panel"));
            Assert.Equal(new[] { 450.0 }, Output<Construction>(_visualize).Select(c => c.ResultAbsolute));
            Assert.Single(Shaded());
        }

        [Fact]
        public void Tags_of_a_filtered_preview_leave_the_class_filter_working()
        {
            MenuDropDown classes = _visualize.FindWidget<MenuDropDown>("Class");
            _visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_tags").Pick(2);
            classes.Pick(2);
            Assert.Equal(new[] { "ROOF", "ROOF" }, Preview().Where(d => d.Method == "Draw3dText").Select(d => d.Text));

            // Changing the class after tags were drawn must still filter the output, down to the
            // slab alone.
            classes.Pick(1);
            Assert.Equal(new[] { "SLAB" }, Output<Construction>(_visualize).Select(c => c.Class));
        }

        [Fact]
        public void Class_total_tags_stay_at_their_class_when_a_filter_hides_the_first_part_of_a_class()
        {
            // The wool sits first at x = 0 and belongs to ROOF, so hiding it by material removes
            // the first part of the ROOF class; the timber slab and roof remain.
            Construction wool = Con("res-mineral-wool", "m2", 10, "ROOF", 0), slab = Con("res-timber-clt", "m3", 10, "SLAB", 1), roof = Con("res-timber-clt", "m3", 20, "ROOF", 2);
            (wool.ResultAbsolute, slab.ResultAbsolute, roof.ResultAbsolute) = (100, 200, 400);
            _visualize.Params.Input[0].ClearData();
            _visualize.Params.Input[0].AddVolatileDataList(P0, new List<object> { wool, slab, roof });
            _visualize.ComputeData();
            MenuDropDown materials = _visualize.FindWidget<MenuDropDown>("Material");
            // Tag option 5 writes per-class totals whose first line is "Class" and the name; both
            // classes must still get a tag, SLAB before ROOF.
            _visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_tags").Pick(5);
            materials.Pick(materials.Items.FindIndex(i => i.name == "Cross-laminated timber panel"));

            Assert.Equal(new[] { "Class SLAB", "Class ROOF" }, Preview().Where(d => d.Method == "Draw3dText").Select(d => d.Text.Split('\n')[0]));
        }

        /// <summary>The preview's draw calls, the colours of a bake and the output: unfiltered, by class SLAB, by timber.</summary>
        List<string> Shown()
        {
            MenuDropDown classes = _visualize.FindWidget<MenuDropDown>("Class"), materials = _visualize.FindWidget<MenuDropDown>("Material");
            var shown = new List<string>();
            // Three states in turn: no filter, class item 1 (SLAB), then class back to ALL with
            // the timber material picked.
            foreach (Action filter in new Action[] { () => { }, () => classes.Pick(1), () => { classes.Pick(0); materials.Pick(materials.Items.FindIndex(i => i.name == "Cross-laminated timber panel")); } })
            {
                filter();
                var ids = new List<Guid>();
                _visualize.BakeGeometry(RhinoDoc.ActiveDoc, ids);
                // One string per state joins method, colour and text of every draw call, the baked
                // colours and the output ids, so a difference in any of them shows.
                shown.Add(string.Join(";", Preview().Select(d => d.Method + d.Color.ToArgb() + d.Text)) + "|" + string.Join(";", ids.Select(id => RhinoDoc.ActiveDoc.Objects.FindId(id).Attributes.ObjectColor.ToArgb()))
                    + "|" + string.Join(";", Output<Construction>(_visualize).Select(c => c.Id)));
            }
            // Resets the material filter so the component is left unfiltered after the call.
            materials.Pick(0);
            return shown;
        }

        [Fact]
        public void A_construction_without_geometry_leaves_the_others_drawn_tagged_filtered_and_baked_as_without_it()
        {
            _visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_tags").Pick(2);
            _visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_color").Pick(2);
            List<string> alone = Shown();

            // With no x this steel has no geometry, yet it comes first and adds the class FINISH;
            // equality needs class item 1 to stay SLAB and its 300 to leave the scheme 2 colours
            // alone.
            Construction steel = Con("res-steel-s355", "kg", 750, "FINISH");
            steel.ResultAbsolute = 300;
            var inputs = new List<object> { steel };
            // The existing inputs follow the steel, so the steel takes index 0 and the others
            // shift by one.
            inputs.AddRange(_visualize.Params.Input[0].VolatileData.AllData(true));
            _visualize.Params.Input[0].ClearData();
            _visualize.Params.Input[0].AddVolatileDataList(P0, inputs);
            _visualize.ComputeData();

            Assert.Equal(alone, Shown());
        }
    }
}
