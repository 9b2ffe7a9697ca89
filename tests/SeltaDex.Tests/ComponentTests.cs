/*
 * Drives the plug-in's Grasshopper components through HostTest. Each test creates components and
 * feeds inputs with Solve or wires outputs to inputs with AddSource, then reads results with One
 * and Out. The tests follow an LCA profile through selection, turn it into a material with a
 * quantity from a brep, mesh or explicit number in SI or imperial units, build constructions from
 * materials, and check their breakdown and preview. Profiles come from ResourceCollection's
 * five-item database, and the dropdown indices in the assertions pick items in that list's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SeltaDex.GUI;
using SeltaDex.LCA;
using SeltaDex.UIWidgets;
using SeltaDex.Utilities;
using Xunit;

namespace SeltaDex.Tests
{
    /// <summary>
    /// One test a job of the plug-in's components, created and solved as the host does.
    /// </summary>
    public class ComponentTests : HostTest
    {
        internal static Brep Box()
        {
            // A 2 × 3 × 4 box has volume 24 and surface area 2·(6 + 8 + 12) = 52, the numbers the
            // m3 and m2 assertions expect.
            return Brep.CreateFromBox(new BoundingBox(0, 0, 0, 2, 3, 4));
        }

        internal static LCAProfile Profile(string id)
        {
            // Single throws if no resource has this id, or if more than one does.
            return ResourceCollection.Resources.Single(r => r.Id == id);
        }

        static string Name(GH_Component component)
        {
            // Output 0 must hold exactly one profile, or One throws.
            return One<LCAProfile>(component).FullName;
        }

        [Fact]
        public void SelectLcaProfileFiltersSearchesAndTogglesAssemblies()
        {
            // A null input leaves the search empty, so all five profiles are offered and the first
            // is selected.
            var select = Solve(new Component_SelectLCAProfile_GUI(), (object)null);
            Assert.Equal("Ready-mix concrete C30/37", Name(select));
            Assert.Equal(5, select.FindWidget<MenuDropDown>("LCA Profile").Items.Count);

            // Picking an item selects that profile directly.
            select.FindWidget<MenuDropDown>("LCA Profile").Pick(2);
            Assert.Equal("Cross-laminated timber panel", Name(select));

            // Filtering by country re-selects the first profile of the narrowed list.
            select.FindWidget<MenuDropDown>("Country").Pick(3);
            Assert.Equal("Germany", select.FindWidget<MenuDropDown>("Country").LastValidText);
            Assert.Equal("Structural steel profile S355", Name(select));

            // Country index 0 lifts the filter. The upper-case search still finds the lower-case
            // name.
            select.FindWidget<MenuDropDown>("Country").Pick(0);
            Solve(select, "WOOL");
            Assert.Equal("Mineral wool insulation", Name(select));

            // Clearing the search and switching to systems and assemblies leaves a single entry,
            // which becomes the selection.
            Solve(select, (object)null);
            select.FindWidget<MenuCheckBox>("checkbox_systems_assemblies").Toggle();
            Assert.Equal("Timber frame external wall assembly", Name(select));
            Assert.Single(select.FindWidget<MenuDropDown>("LCA Profile").Items);
        }

        [Fact]
        public void SelectLcaProfileKeepsTheFilteredListsFirstProfileThroughSolvesAndSaving()
        {
            var select = Solve(new Component_SelectLCAProfile_GUI(), (object)null);
            select.FindWidget<MenuDropDown>("LCA Profile").Pick(3);
            Assert.Equal("Mineral wool insulation", Name(select));

            // After a solve, the country filter makes the first profile of its filtered list the
            // selection, replacing the profile picked before it.
            select.FindWidget<MenuDropDown>("Country").Pick(2);
            Solve(select, (object)null);
            Assert.Equal("Ready-mix concrete C30/37", Name(select));

            // Writing the component to an archive and reading it into a new one must restore that
            // selection, not the earlier pick.
            var archive = new GH_Archive();
            archive.AppendObject(select, "Select");
            var reopened = new Component_SelectLCAProfile_GUI();
            archive.ExtractObject(reopened, "Select");
            Assert.Equal("Ready-mix concrete C30/37", Name(Solve(reopened, (object)null)));
        }

        [Fact]
        public void DefineMaterialInSiFromBrepMeshOrExplicitQuantity()
        {
            // The box's 24 model units are read as cubic metres, with International unit types.
            var define = Solve(new Component_DefineMaterialSwitcher_GUI(), Profile("res-concrete-c30"), Box());
            Material material = One<Material>(define);
            Assert.Equal("m3", material.Units);
            Assert.Equal(24, material.Quantity, 9);
            Assert.Equal(Seltator.UnitTypes.International, material.UnitTypes);

            // A closed tetrahedron with legs 3, 4 and 5 m holds 10 m3.
            var mesh = new Mesh();
            mesh.Vertices.Add(0, 0, 0);
            mesh.Vertices.Add(3, 0, 0);
            mesh.Vertices.Add(0, 4, 0);
            mesh.Vertices.Add(0, 0, 5);
            // Each face is wound so its normal points out of the solid, for example (0, 2, 1)
            // faces −z at the base. The volume is read from that closed mesh.
            mesh.Faces.AddFace(0, 2, 1);
            mesh.Faces.AddFace(0, 1, 3);
            mesh.Faces.AddFace(1, 2, 3);
            mesh.Faces.AddFace(2, 0, 3);
            Solve(define, Profile("res-concrete-c30"), mesh);
            Assert.Equal(10, One<Material>(define).Quantity, 9);

            // Units index 2 is m2, so the quantity becomes the box's surface area, 52. The
            // thickness 0.2 on input 2 is stored beside the quantity, not multiplied into it.
            define.FindWidget<MenuDropDown>("Units").Pick(2);
            Solve(define, Profile("res-concrete-c30"), Box(), 0.2);
            material = One<Material>(define);
            Assert.Equal("m2", material.Units);
            Assert.Equal(52, material.Quantity, 9);
            Assert.Equal(0.2, material.Thickness);

            // A null thickness leaves input 2 empty. The explicit quantity on input 3 replaces the
            // geometry's value.
            Solve(define, Profile("res-concrete-c30"), Box(), null, 7.5);
            Assert.Equal(7.5, One<Material>(define).Quantity);
        }

        [Fact]
        public void DefineMaterialInImperialUnitsConvertsToSi()
        {
            var define = new Component_DefineMaterialSwitcher_GUI();
            // Switching to imperial before the first solve offers cubic feet, pounds and square
            // feet, and the box's 24 model units are read as 24 cu ft.
            define.SwitchUnit("Imperial");
            Solve(define, Profile("res-concrete-c30"), Box());
            Assert.Equal(new[] { "cu ft", "lbs", "sq ft" }, define.FindWidget<MenuDropDown>("Units").Items.Select(x => x.name));
            Material material = One<Material>(define);
            Assert.Equal(Seltator.UnitTypes.US_Imperial, material.UnitTypes);
            Assert.Equal(24, material.Quantity, 9);

            var construction = new Construction(new List<Material> { material });
            // ToSI converts the construction's elements: 24 cu ft × 0.0283168 m³ per cu ft is
            // about 0.6796 m³.
            construction.ToSI();
            Assert.Equal("m3", construction.Elements[0].Units);
            Assert.Equal(24 * 0.0283168, construction.Elements[0].Quantity, 9);

            // An open 3 x 4 ft face, 6 in thick, is 6 cu ft.
            Brep face = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(3, 0, 0), new Point3d(3, 4, 0), new Point3d(0, 4, 0), 0.001);
            // An open surface has no volume, so area times thickness is used: 6 in is 0.5 ft, and
            // 12 sq ft × 0.5 ft gives the 6.
            Solve(define, Profile("res-concrete-c30"), face, 6.0);
            Assert.Equal(6, One<Material>(define).Quantity, 9);
        }

        [Fact]
        public void CreateConstructionWithMenuOrExplicitClassGroupedOrNot()
        {
            var concrete = Solve(new Component_DefineMaterialSwitcher_GUI(), Profile("res-concrete-c30"), Box());
            // The steel has no geometry and takes its 500 from the explicit quantity on input 3.
            var steel = Solve(new Component_DefineMaterialSwitcher_GUI(), Profile("res-steel-s355"), null, null, 500.0);
            var materials = new List<object> { One<Material>(concrete), One<Material>(steel) };

            // Ungrouped, each material makes its own construction, and with no menu pick the class
            // is OTHER. The steel's 500 is carried over in kg.
            var create = Solve(new Component_CreateConstruction_GUI(), materials, "wall", false);
            List<Construction> constructions = Out(create, 0).Cast<Construction>().ToList();
            Assert.Equal(2, constructions.Count);
            Assert.Equal(new[] { "OTHER", "OTHER" }, constructions.Select(c => c.Class));
            Assert.Equal(500, constructions[1].ComponentQuantity);
            Assert.Equal("kg", constructions[1].ComponentUnits);

            create.FindWidget<MenuDropDown>("Class").Pick(3);
            // Grouped, both materials form one construction in input order. Its component quantity
            // is the concrete's 24 m³, not a sum with the steel's 500 kg.
            Solve(create, materials, "wall", true);
            Construction grouped = One<Construction>(create);
            Assert.Equal("SLAB", grouped.Class);
            Assert.Equal("wall", grouped.Comment);
            Assert.Equal(new[] { "res-concrete-c30", "res-steel-s355" }, grouped.Elements.Select(e => e.Resource.Id));
            Assert.Equal(24, grouped.ComponentQuantity, 9);

            // An explicit class on input 4 overrides the menu, and a null there falls back to the
            // menu's SLAB.
            Solve(create, materials, "wall", true, "ROOF");
            Assert.Equal("ROOF", One<Construction>(create).Class);
            Solve(create, materials, "wall", true, null);
            Assert.Equal("SLAB", One<Construction>(create).Class);
        }

        [Fact]
        public void AnalyzeLcaSplitsConstructionsMaterialsAndProfiles()
        {
            var define = Solve(new Component_DefineMaterialSwitcher_GUI(), Profile("res-concrete-c30"), Box());
            var create = new Component_CreateConstruction_GUI();
            // Once the components are wired, ExpireSolution(true) on the last one solves the chain
            // from the source down.
            create.Params.Input[0].AddSource(define.Params.Output[0]);
            var analyze = new Component_DeconstructLCA_GUI();
            analyze.Params.Input[0].AddSource(create.Params.Output[0]);
            analyze.ExpireSolution(true);
            // By default outputs 0 to 4 give, for each construction, its material, its brep (the
            // box's 8 vertices), quantity, units and class.
            Assert.Equal("Ready-mix concrete C30/37", One<Material>(analyze, 0).Resource.FullName);
            Assert.Equal(8, One<Brep>(analyze, 1).Vertices.Count);
            Assert.Equal(24, One<double>(analyze, 2), 9);
            Assert.Equal("m3", One<string>(analyze, 3));
            Assert.Equal("OTHER", One<string>(analyze, 4));

            analyze.SwitchUnit("Materials");
            // In materials mode the input is wired straight to the material output, and output 0
            // gives the profile.
            analyze.Params.Input[0].AddSource(define.Params.Output[0]);
            analyze.ExpireSolution(true);
            Assert.Equal("res-concrete-c30", One<LCAProfile>(analyze, 0).Id);
            Assert.Equal(24, One<double>(analyze, 2), 9);
            Assert.Equal("m3", One<string>(analyze, 3));

            analyze.SwitchUnit("LCA Profiles");
            // In profiles mode a profile is fed directly. Output 1 lists every unit the profile
            // allows, so it is read with Out rather than One.
            Solve(analyze, Profile("res-concrete-c30"));
            Assert.Equal("Ready-mix concrete C30/37", One<string>(analyze, 0));
            Assert.Equal(new object[] { "m3", "kg", "m2" }, Out(analyze, 1));
            Assert.Equal("EPD-FI", One<string>(analyze, 2));
            Assert.Equal("FI", One<string>(analyze, 4));
            Assert.Equal("concrete", One<string>(analyze, 5));
            Assert.Equal("generic", One<string>(analyze, 6));
        }

        [Fact]
        public void HiddenDeprecatedComponentsStillSolveOldDefinitions()
        {
            // Old definitions name these components by id; the host emits them from the plug-in.
            var select = (GH_Component)Instances.ComponentServer.EmitObject(new Guid("cbe0314f-1c33-4cd0-bd24-853c4f587d47"));
            var define = (GH_Component)Instances.ComponentServer.EmitObject(new Guid("eb05852d-ea76-41cd-9fbb-80c026a0f510"));
            var visualize = (GH_SwitcherComponent)Instances.ComponentServer.EmitObject(new Guid("0974a9cc-443d-47a9-aac1-5cd81983e33d"));
            Assert.All(new[] { select, define, visualize }, c => Assert.Equal(GH_Exposure.hidden, c.Exposure));

            Solve(select, "timber");
            Assert.Equal("Cross-laminated timber panel", Name(select));

            // The define component's first input is wired to the selector, so Solve passes null
            // there and the profile arrives through the wire.
            define.Params.Input[0].AddSource(select.Params.Output[0]);
            Solve(define, null, Box());
            Material material = One<Material>(define);
            Assert.Equal("m3", material.Units);
            Assert.Equal(24, material.Quantity, 9);

            // Results as a run of the LCA leaves them.
            var create = Solve(new Component_CreateConstruction_GUI(), new List<object> { material });
            Construction construction = One<Construction>(create);
            construction.ResultAbsolute = 120;
            // The construction keeps the material's box as its geometry, volume 24.
            Assert.Equal(24, VolumeMassProperties.Compute((Brep)construction.GeometryBase).Volume, 9);
            Solve(visualize, new List<object> { construction });
            Assert.Same(construction, One<Construction>(visualize));

            // A construction without geometry ahead of it changes neither its colour, its tag nor the material filter.
            Construction bare = One<Construction>(Solve(new Component_CreateConstruction_GUI(), new List<object> { One<Material>(Solve(new Component_DefineMaterialSwitcher_GUI(), Profile("res-steel-s355"), null, null, 500.0)) }));
            bare.ResultAbsolute = 60;
            // The bare construction comes first. Filtering by the timber material drops it, and
            // only the construction with geometry is output.
            Solve(visualize, new List<object> { bare, construction });
            visualize.FindWidget<MenuRadioButtonGroup>("radiogrp_tags").Pick(1);
            MenuDropDown materials = visualize.FindWidget<MenuDropDown>("Material");
            materials.Pick(materials.Items.FindIndex(i => i.name == "Cross-laminated timber panel"));
            Assert.Same(construction, One<Construction>(visualize));
            var args = new GH_PreviewArgs();
            visualize.DrawViewportMeshes(args);
            // Exactly one shaded brep is drawn, not in DimGray, and the only text tag drawn is the
            // class OTHER.
            Assert.NotEqual(System.Drawing.Color.DimGray.ToArgb(), args.Display.Drawn.Single(d => d.Method == "DrawBrepShaded").Color.ToArgb());
            Assert.Equal(new[] { "OTHER" }, args.Display.Drawn.Where(d => d.Method == "Draw3dText").Select(d => d.Text));
        }
    }
}
