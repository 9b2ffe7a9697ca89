/*
 * Checks that a Grasshopper definition of the LCA components survives an XML save and reload, and
 * that reading a binary LCA object refuses a payload of another type. The round trip wires profile
 * to material to construction, plus a parameter holding three saved constructions feeding the
 * results visualizer. It changes menu choices on each, then compares the reopened document's
 * outputs, preview colours and wiring with those taken before saving. Reopened objects are looked
 * up by index, so the test relies on the document keeping the order they were added in.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using SeltaDex.GUI;
using SeltaDex.LCA;
using SeltaDex.UIWidgets;
using SeltaDex.Utilities;
using Xunit;

namespace SeltaDex.Workflow.Tests
{
    public class DefinitionTests : WorkflowTest
    {
        /// <summary>
        /// Returns the ARGB colours of the shaded breps the component draws, in draw order, so two
        /// previews compare as plain arrays.
        /// </summary>
        static int[] Shaded(GH_Component component)
        {
            var args = new GH_PreviewArgs();
            component.DrawViewportMeshes(args);
            return args.Display.Drawn.Where(d => d.Method == "DrawBrepShaded").Select(d => d.Color.ToArgb()).ToArray();
        }

        [Fact]
        public void A_saved_definition_reads_back_with_its_LCA_objects_active_units_and_menu_choices()
        {
            var document = new GH_Document();
            var profile = new Component_SelectLCAProfile_GUI();
            var material = new Component_DefineMaterialSwitcher_GUI();
            var construction = new Component_CreateConstruction_GUI();
            var lca = new Param_SeltaDex_GUI();
            var visualize = new Component_VisualizeResults_GUI();
            material.Params.Input[0].AddSource(profile.Params.Output[0]);
            construction.Params.Input[0].AddSource(material.Params.Output[0]);
            // The constructions sit on unit boxes at x = 0, 2 and 4, and their results are set by
            // hand, so no LCA run is needed.
            Construction saved = Con("res-steel-s355", "kg", 800, "COLUMN", 0), slab = Con("res-concrete-c30", "m3", 5, "SLAB", 1), roof = Con("res-timber-clt", "m3", 5, "ROOF", 2);
            (saved.ResultAbsolute, saved.ResultShare, slab.ResultAbsolute, slab.ResultShare, roof.ResultAbsolute, roof.ResultShare) = (1200, 50, 1200, 25, 600, 25);
            lca.SetPersistentData(saved, slab, roof);
            visualize.Params.Input[0].AddSource(lca);
            foreach (IGH_DocumentObject obj in new IGH_DocumentObject[] { profile, material, construction, lca, visualize })
                document.AddObject(obj, false);
            document.NewSolution(false);
            profile.FindWidget<MenuDropDown>("LCA Profile").Pick(2);
            material.SwitchUnit("Imperial");
            ((Param_Number)material.Params.Input[3]).SetPersistentData(4.0);
            material.FindWidget<MenuDropDown>("Units").Pick(1);
            construction.FindWidget<MenuDropDown>("Class").Pick(ResourceCollection.Classes.IndexOf("ROOF"));
            visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_color").Pick(3);
            visualize.FindWidget<MenuSlider>("low bound").Pick(25);
            // Class items are ALL followed by the input classes in order (COLUMN, SLAB, ROOF), so
            // item 2 is SLAB, the only class expected in the reopened output.
            visualize.FindWidget<MenuDropDown>("Class").Pick(2);
            int[] colours = Shaded(visualize);
            string chosen = Output<LCAProfile>(profile).Single().Id;

            var archive = new GH_Archive();
            archive.AppendObject(document, "Definition");
            var read = new GH_Archive();
            // The archive goes through XML text into a new archive, so only what was written to
            // the text can reach the reopened document.
            read.Deserialize_Xml(archive.Serialize_Xml());
            var reopened = new GH_Document();
            read.ExtractObject(reopened, "Definition");
            reopened.NewSolution(false);

            var objects = reopened.Objects;
            Assert.Equal(chosen, Output<LCAProfile>((IGH_Component)objects[0]).Single().Id);
            Assert.Equal("Imperial", ((GH_SwitcherComponent)objects[1]).ActiveUnit.Name);
            Assert.Equal("sq ft", Output<Material>((IGH_Component)objects[1]).Single().Units);
            Assert.Equal("ROOF", Output<Construction>((IGH_Component)objects[2]).Single().Class);
            Construction kept = (Construction)((Param_SeltaDex_GUI)objects[3]).PersistentData.First().Value;
            // Only the first saved construction is checked in depth: its id, its result of 1200
            // and its material quantity of 800 kg.
            Assert.Equal((saved.Id, 1200.0, 800.0), (kept.Id, kept.ResultAbsolute, kept.Elements[0].Quantity));
            var results = (Component_VisualizeResults_GUI)objects[4];
            Assert.Equal(new[] { "SLAB" }, Output<Construction>(results).Select(c => c.Class));
            Assert.Equal(colours, Shaded(results));
            // Same instance, not just an equal one: the visualizer's input must be wired to the
            // reloaded parameter.
            Assert.Same(objects[3], results.Params.Input[0].Sources.Single());
        }

        [Serializable]
        class NotAnLcaObject
        {
            /// <summary>
            /// Set only by the deserialization callback below, so it stays false unless an instance
            /// is actually rebuilt.
            /// </summary>
            internal static bool Built;

            [OnDeserialized]
            void Done(StreamingContext context) => Built = true;
        }

        [Fact]
        public void A_saved_LCA_object_that_names_another_type_is_refused_before_that_type_is_built()
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new NotAnLcaObject());
            var saved = new GH_Chunk("Object");
            saved.SetString("Object_bin", Convert.ToBase64String(stream.ToArray()));

            Assert.Throws<SerializationException>(() => new GH_SeltaDex().Read(saved));
            // The exception alone is not enough; the callback must not have run, so the type is
            // refused before the object is built.
            Assert.False(NotAnLcaObject.Built);
        }
    }
}
