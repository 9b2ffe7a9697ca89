/*
 * Drives the Run LCA component through login, database update, a local run, the cache and a cloud
 * upload. RunLca builds a fresh component for each test, loads constructions into input 0, sets
 * the Boolean inputs and computes once. Results are read back from output 0 (constructions) and
 * output 1 (the total). The Login input reads a name and a password from console input, so
 * LogInWith swaps in a reader before the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Grasshopper.Kernel;
using Seltator.Properties;
using SeltaDex.GUI;
using SeltaDex.LCA;
using SeltaDex.Utilities;
using Xunit;

namespace SeltaDex.Workflow.Tests
{
    public class RunLcaTests : WorkflowTest
    {
        /// <summary>Run LCA on these constructions with the inputs Run (1), Login (2), Run in Cloud (3) and Update Database (5).</summary>
        static Component_RunLCA_GUI RunLca(IEnumerable<Construction> constructions, bool run = true, bool login = false, bool cloud = false, bool update = false)
        {
            var component = new Component_RunLCA_GUI();
            foreach (Construction construction in constructions)
                component.Params.Input[0].AddVolatileData(P0, -1, construction);
            Set(component, 1, run);
            Set(component, 2, login);
            Set(component, 3, cloud);
            Set(component, 5, update);
            component.ComputeData();
            return component;
        }

        static Component_RunLCA_GUI LogInWith(string input)
        {
            // Name and password are given as two lines, read in that order as if typed at the
            // prompt.
            Console.SetIn(new StringReader(input));
            return RunLca(new Construction[0], run: false, login: true);
        }

        string Upload => Path.Combine(Store, "SeltaDex_Grasshopper.xlsx");

        [Fact]
        public void Login_input_logs_in_with_the_name_and_password_typed()
        {
            LogInWith("anna\nsecret\n");

            // A successful login must give a session valid for more than a day and store the same
            // key in the settings.
            Assert.True(Server.ActiveUser.ExpiredDateTime > DateTime.Now.AddDays(1));
            Assert.Equal(Settings.Default.key, Server.ActiveUser.Key);
        }

        [Fact]
        public void A_wrong_password_leaves_no_user()
        {
            // Logging in first puts a user and a key in place, so the asserts show that a failed
            // login clears both rather than leaving the old ones.
            LogIn();
            LogInWith("anna\nwrong\n");

            Assert.Null(Server.ActiveUser);
            Assert.Equal("", Settings.Default.key);
        }

        [Fact]
        public void Update_Database_downloads_the_database()
        {
            // The local database is replaced by an empty JSON object; after the update it must
            // equal the service's dump and still price 10 m3 of concrete at 2400.
            File.WriteAllText(ResourceCollection.ResourceFile, "{}");
            LogIn();

            var run = RunLca(new[] { Con("res-concrete-c30", "m3", 10, "SLAB") }, update: true);

            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "resource_dump.json")), File.ReadAllText(ResourceCollection.ResourceFile));
            Assert.Empty(run.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(2400.0, Output<double>(run, 1).Single());
        }

        [Fact]
        public void A_logged_in_run_outputs_the_constructions_with_results_and_the_total()
        {
            LogIn();

            var run = RunLca(new[] { Con("res-concrete-c30", "m3", 10, "SLAB"), Con("res-steel-s355", "kg", 800, "COLUMN") });

            List<Construction> results = Output<Construction>(run);
            // Concrete: 10 m3 gives 2400, or 240 per m3; steel: 800 kg gives 1200, or 1.5 per kg;
            // of the 3600 total that is 66.7% and 33.3%.
            Assert.Equal(new[] { 2400.0, 1200.0 }, results.Select(c => c.ResultAbsolute));
            Assert.Equal(new[] { 240.0, 1.5 }, results.Select(c => c.ResultByVolume));
            Assert.Equal(new[] { 66.7, 33.3 }, results.Select(c => c.ResultShare));
            Assert.All(results, c => Assert.Equal("SUCCESS", c.Status));
            Assert.Equal(3600.0, Output<double>(run, 1).Single());
            Assert.True(File.Exists(Upload));
        }

        [Fact]
        public void The_second_run_of_the_same_materials_comes_from_the_cache()
        {
            LogIn();
            var run = RunLca(new[] { Con("res-concrete-c30", "m3", 10, "SLAB") });
            File.Delete(Upload);

            // After recomputing with the upload file gone, the file is not written again and the
            // total is unchanged, so the result came from the cache.
            run.ExpireSolution(true);

            Assert.False(File.Exists(Upload));
            Assert.True(File.Exists(Path.Combine(Appdata, "SeltaDex", "cache.bin")));
            Assert.Equal(2400.0, Output<double>(run, 1).Single());
        }

        [Fact]
        public void Shares_are_each_constructions_part_of_the_total_and_quintiles_rank_material_and_class()
        {
            LogIn();

            List<Construction> results = Output<Construction>(RunLca(new[]
            {
                Con("res-concrete-c30", "m3", 10, "SLAB"), Con("res-concrete-c30", "m3", 5, "SLAB"), Con("res-timber-clt", "m3", 2, "SLAB"),
                Con("res-steel-s355", "kg", 100, "COLUMN"), Con("res-mineral-wool", "m2", 20, "ROOF"),
            }));

            // 2400 + 1200 + 240 + 150 + 90 = 4080 kg CO2e; the two concrete slabs are one group.
            Assert.Equal(new[] { 58.8, 29.4, 5.9, 3.7, 2.2 }, results.Select(c => c.ResultShare));
            // Quintile 1 goes to the largest. By intensity (240, 240, 120, 1.5 and 4.5 per unit),
            // steel is lowest with 5 and mineral wool gets 4.
            Assert.Equal(new[] { 1.0, 1.0, 2.0, 4.0, 5.0 }, results.Select(c => c.AbsoluteShareQuintile));
            Assert.Equal(new[] { 1.0, 1.0, 2.0, 5.0, 4.0 }, results.Select(c => c.IntensityQuintile));
        }

        [Fact]
        public void Without_a_login_the_run_asks_for_one()
        {
            var run = RunLca(new[] { Con("res-concrete-c30", "m3", 10, "SLAB") });

            Assert.Contains("Login action required", run.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(0.0, Output<double>(run, 1).Single());
            // No file may appear in the store, so nothing is uploaded without a login.
            Assert.False(Directory.Exists(Store) && Directory.GetFiles(Store).Any());
        }

        [Fact]
        public void With_the_service_down_the_run_asks_to_check_the_connection()
        {
            LogIn();
            // Disposing the service makes requests fail after the login has already succeeded.
            Service.Dispose();

            var run = RunLca(new[] { Con("res-concrete-c30", "m3", 10, "SLAB") });

            Assert.Contains("Check internet connection", run.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void Run_in_Cloud_uploads_the_materials_for_the_import_page()
        {
            // No login precedes this run; 3 m3 of timber at 120 per m3 is the 360 looked for on
            // the import page.
            RunLca(new[] { Con("res-timber-clt", "m3", 3, "EXTERNAL WALL") }, cloud: true);

            string page = new WebClient().DownloadString(Service.BaseUrl + "import?importFilePath=" + Uri.EscapeDataString(Upload));
            Assert.Contains("Cross-laminated timber panel", page);
            Assert.Contains("360", page);
        }
    }
}
