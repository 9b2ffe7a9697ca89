/*
 * Checks rules the components keep. The resource database is installed into %Appdata% on first
 * use. Invalid inputs make the components give no material or construction and post a message.
 * Each test runs in its own empty %Appdata% from HostTest and reuses ComponentTests' Box and
 * Profile.
 */
using System.Collections.Generic;
using System.IO;
using Grasshopper.Kernel;
using SeltaDex.GUI;
using SeltaDex.LCA;
using SeltaDex.Utilities;
using Xunit;

namespace SeltaDex.Tests
{
    /// <summary>
    /// The rules the components rest on.
    /// </summary>
    public class RuleTests : HostTest
    {
        [Fact]
        public void DatabaseIsInstalledFromBesideThePluginOnFirstUse()
        {
            string installed = Path.Combine(Appdata, "SeltaDex", "resource_dump.json");
            // Each test's %Appdata% starts empty, so nothing is installed yet.
            Assert.False(File.Exists(installed));

            // The first use of the database (in this process or this %Appdata%) installs it.
            ResourceCollection.GetResourceFile();
            Assert.Equal("", ResourceCollection.CollectionError);

            // The installed copy must equal the file shipped beside the plug-in's assembly.
            string shipped = Path.Combine(Path.GetDirectoryName(typeof(SeltaDexInfo).Assembly.Location), "resource_dump.json");
            Assert.Equal(File.ReadAllText(shipped), File.ReadAllText(installed));
            Assert.Equal(5, ResourceCollection.Resources.Count);
        }

        [Fact]
        public void MaterialNeedsAnLcaProfile()
        {
            // A Material where a profile is expected gives no output and the error below.
            var material = new Material(ComponentTests.Profile("res-steel-s355"));
            var define = Solve(new Component_DefineMaterialSwitcher_GUI(), material, ComponentTests.Box());
            Assert.Empty(Out(define, 0));
            Assert.Equal(new[] { "Provide valid LCA Profile. It may cause errors." }, define.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void MaterialNeedsGeometryOrQuantity()
        {
            // A profile with neither geometry nor quantity yields no material.
            var define = Solve(new Component_DefineMaterialSwitcher_GUI(), ComponentTests.Profile("res-steel-s355"));
            Assert.Empty(Out(define, 0));
            Assert.Equal(new[] { "Missing input parameters. Provide Rhino geometry or explicit quantity. It may cause errors." }, define.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void ConstructionRejectsMixedMassAndVolumeMaterials()
        {
            LCAProfile profile = ComponentTests.Profile("res-steel-s355");
            var mass = new Material(profile) { Units = "kg", Quantity = 500, UnitTypes = Seltator.UnitTypes.Mass };
            var volume = new Material(profile) { Units = "m3", Quantity = 2, UnitTypes = Seltator.UnitTypes.Volume };
            // Each material is valid alone, but mixing kg and m3 leaves the construction output
            // empty, with a warning rather than an error.
            var create = Solve(new Component_CreateConstruction_GUI(), new List<object> { mass, volume });
            Assert.Empty(Out(create, 0));
            Assert.Equal(new[] { "Provide Materials with consistent units." }, create.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }
    }
}
