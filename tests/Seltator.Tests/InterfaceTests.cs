/*
 * Exercises Interface end to end against a local LCA service that ServiceTest starts, with each
 * test beginning in an empty Appdata folder and no saved login. Calculations go through
 * StartCalculationRequest. It either returns results from the client cache in SeltaDex/cache.bin,
 * or uploads a sheet to the service's store and returns null, after which GetCalculationResult
 * fetches them. The service's store folder shows whether an upload happened, so tests delete its
 * copy and check whether it comes back. Other tests cover the web import link, login and logout
 * through the saved settings, the library downloads, and the helper methods that upload and write
 * result sheets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Seltator.Properties;
using Xunit;

namespace Seltator.Tests
{
    /// <summary>
    /// The library's jobs through Interface against the LCA service replacement.
    /// </summary>
    public class InterfaceTests : ServiceTest
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own Interface and
        /// nothing carries over between tests through this field.
        /// </summary>
        readonly Interface api = new Interface();

        /// <summary>
        /// The cache test reads back per-unit values of 240 for the concrete and 1.5 for the steel,
        /// so 10 M3 gives 2400 and 500 KG gives 750.
        /// </summary>
        List<MaterialInfo> TwoMaterials()
        {
            return new List<MaterialInfo>
            {
                Material("Ready-mix concrete C30/37", "res-concrete-c30", "M3", 10, 200),
                Material("Structural steel profile S355", "res-steel-s355", "KG", 500)
            };
        }

        /// <summary>
        /// Runs a request with the cache allowed. A null return means nothing came from the cache
        /// and the sheet was uploaded, so the results are fetched under the same job name.
        /// </summary>
        List<CalculationResult> Calculate(List<MaterialInfo> materials)
        {
            IEnumerable<CalculationResult> results = api.StartCalculationRequest("job", materials, "Test", "1.1", new List<string>(), 0,
                UnitTypes.International, "token", "Tests", false);
            return (results ?? api.GetCalculationResult("job", "Test", "1.1", "token")).ToList();
        }

        [Fact]
        public void CalculationRequest_UploadsThenServesTheSameMaterialsFromTheCache()
        {
            api.ApiLogin("anna", "secret");
            List<CalculationResult> fetched = Calculate(TwoMaterials());

            Assert.Equal(new[] { 2400.0, 750.0 }, fetched.Select(r => r.ResultAbsolute));
            Assert.Equal(new[] { "SUCCESS", "SUCCESS" }, fetched.Select(r => r.ResultStatus));
            // job.xlsx in the store is the service's copy of the upload, and cache.bin is the
            // client cache written after this first run.
            Assert.True(File.Exists(Path.Combine(Store, "job.xlsx")));
            Assert.True(File.Exists(Path.Combine(SeltaDexDir, "cache.bin")));

            // A second request of the same materials needs no upload: the service's copy is gone.
            File.Delete(Path.Combine(Store, "job.xlsx"));
            // The bypass flag is false here, so the same materials come back from cache.bin as a
            // non-null list without a second upload.
            List<CalculationResult> cached = api.StartCalculationRequest("job", TwoMaterials(), "Test", "1.1", new List<string>(), 0,
                UnitTypes.International, "token", "Tests", false).ToList();

            Assert.False(File.Exists(Path.Combine(Store, "job.xlsx")));
            Assert.Equal(new[] { 2400.0, 750.0 }, cached.Select(r => r.ResultAbsolute));
            Assert.Equal(new[] { 240.0, 1.5 }, cached.Select(r => r.ResultByVolume));
            // These are shares of the 3150 total: 2400/3150 rounds to 76.2 and 750/3150 rounds to
            // 23.8.
            Assert.Equal(new[] { 76.2, 23.8 }, cached.Select(r => r.PercentOfTotal));
            Assert.Equal(new[] { "res-concrete-c30", "res-steel-s355" }, cached.Select(r => r.IdData));
        }

        [Fact]
        public void CalculationRequest_BypassingTheCacheUploadsAgain()
        {
            Calculate(TwoMaterials());
            File.Delete(Path.Combine(Store, "job.xlsx"));

            // With the bypass flag true, the call ignores the cache, returns null and uploads
            // again, which recreates the deleted store copy.
            Assert.Null(api.StartCalculationRequest("job", TwoMaterials(), "Test", "1.1", new List<string>(), 0,
                UnitTypes.International, "token", "Tests", true));
            Assert.True(File.Exists(Path.Combine(Store, "job.xlsx")));
        }

        [Fact]
        public void CachedResults_GetQuintilesByAbsoluteAndByIntensity()
        {
            // With five materials, each rank falls in its own quintile, so rank 1 gets 1.0 and
            // rank 5 gets 5.0.
            var materials = new List<MaterialInfo>
            {
                Material("Ready-mix concrete C30/37", "res-concrete-c30", "M3", 1),
                Material("Structural steel profile S355", "res-steel-s355", "KG", 10000),
                Material("Cross-laminated timber panel", "res-timber-clt", "M3", 1),
                Material("Mineral wool insulation", "res-mineral-wool", "KG", 10),
                Material("Timber frame external wall assembly", "res-wall-assembly", "M2", 1)
            };
            // The Material helper only sets Volume for M3 and Mass for KG, so the M2 wall gets its
            // area by hand, giving the wall's 60 in the ranking below.
            materials[4].Area = 1;
            // This first run fills the cache so the next call is answered from it.
            Calculate(materials);
            List<CalculationResult> cached = api.StartCalculationRequest("job", materials, "Test", "1.1", new List<string>(), 0,
                UnitTypes.International, "token", "Tests", false).ToList();

            // Absolute: steel 15000 > concrete 240 > CLT 120 > wall 60 > wool 12.
            Assert.Equal(new[] { 2.0, 1.0, 3.0, 5.0, 4.0 }, cached.Select(r => r.AbsoluteShareQuintile));
            // Per unit: concrete 240 > CLT 120 > wall 60 > steel 1.5 > wool 1.2.
            Assert.Equal(new[] { 1.0, 4.0, 2.0, 5.0, 3.0 }, cached.Select(r => r.IntensityQuintile));
        }

        [Fact]
        public void UnknownResource_IsCachedAsNotFound()
        {
            // A miss is still written to the cache, holding the label "none" and a per-unit value
            // of 0.
            List<CalculationResult> results = Calculate(new List<MaterialInfo> { Material("Unobtainium", "res-none", "M3", 2) });

            Assert.Equal("NOT_FOUND", results.Single().ResultStatus);
            Assert.Equal("none", results.Single().DataLabel);
            var cache = api.TestGetCache(Path.Combine(SeltaDexDir, "cache.bin"));
            Assert.Equal("none", cache.Values.Single().Item2);
            Assert.Equal(0, cache.Values.Single().Item3);
        }

        [Fact]
        public void Cache_IsReadAndReset()
        {
            Calculate(TwoMaterials());
            string cachePath = Path.Combine(SeltaDexDir, "cache.bin");

            // Entries come back in request order, concrete first, and hold per-unit values rather
            // than totals.
            var cache = api.TestGetCache(cachePath);
            Assert.Equal(new[] { 240.0, 1.5 }, cache.Values.Select(v => v.Item3));
            Assert.Equal("Ready-mix concrete C30/37", cache.Keys.First().Name);

            api.ResetCache(cachePath);
            Assert.Empty(api.TestGetCache(cachePath));
            // A missing file gives null, which differs from the empty dictionary left after a
            // reset.
            Assert.Null(api.TestGetCache(Path.Combine(Appdata, "missing.bin")));
        }

        [Fact]
        public void WebCalculation_UploadsAndGivesTheImportPage()
        {
            // This path uploads the sheet (web.xlsx appears in the store) and returns a link to
            // the service's import page for that file.
            string uri = api.StartCalculationOnWeb("web", TwoMaterials(), "Test", "1.1", new List<string>(), 0,
                UnitTypes.International, "token", "Tests");

            Assert.StartsWith(Service.BaseUrl + "import?importFilePath=", uri);
            Assert.True(File.Exists(Path.Combine(Store, "web.xlsx")));
            // Loading the link shows the uploaded materials together with the 2400 result.
            string page = new WebClient().DownloadString(uri);
            Assert.Contains("Structural steel profile S355", page);
            Assert.Contains("2400", page);
        }

        [Fact]
        public void Login_SavesTheKeyAndLogoutClearsIt()
        {
            // The key and expiry are saved to the settings, and a fresh User reads them back.
            User user = api.ApiLogin("anna", "secret");

            Assert.False(string.IsNullOrEmpty(user.Key));
            Assert.True(user.ExpiredDateTime > DateTime.Now);
            Assert.Equal(user.Key, new User().Key);
            Assert.Equal(user.ExpiredDateTime, new User().ExpiredDateTime);

            // Logout returns null, empties the saved key and drops the expiry back to
            // DateTime.MinValue.
            Assert.Null(api.ApiLogout());
            Assert.Equal("", Settings.Default.key);
            Assert.Equal(DateTime.MinValue, new User().ExpiredDateTime);
        }

        [Fact]
        public void RefusedLogin_LeavesNoSavedUser()
        {
            api.ApiLogin("anna", "secret");

            // A refused login after a good one returns null and also clears the key the first
            // login saved.
            Assert.Null(api.ApiLogin("anna", "wrong"));
            Assert.Equal("", Settings.Default.key);
        }

        [Fact]
        public void Upload_WithAKeyTheServiceNeverIssuedIsRefused()
        {
            // Saves a key with a future expiry that the service never issued. The upload then
            // fails with a WebException, and no helpers.xlsx reaches the store.
            new User("forged", DateTime.Now.AddDays(1)).Save();

            string sheet = ExportedSheet();

            Assert.Throws<WebException>(() => api.TestGetResults(sheet, "Test", "1.1"));
            Assert.False(File.Exists(Path.Combine(Store, "helpers.xlsx")));
        }

        [Fact]
        public void Downloads_StoreTheDatabaseMaterialsAndBenchmarks()
        {
            // The SeltaDex folder is created first so the downloaded files have a folder to go
            // into.
            Directory.CreateDirectory(SeltaDexDir);
            string db = Path.Combine(SeltaDexDir, "resource_dump.json");
            string temp = Path.Combine(SeltaDexDir, "resource_dump.tmp");

            // Expects a count of 5 from the service's resource data, and the temporary file and
            // the database to end with the same contents.
            Assert.Equal(5, api.UpdateResourceLibrary(db, temp, "token"));
            Assert.Equal(File.ReadAllText(temp), File.ReadAllText(db));
            Assert.True(api.UpdateMaterials(Path.Combine(SeltaDexDir, "materials.json"), "token"));
            Assert.Contains("res-timber-clt", File.ReadAllText(Path.Combine(SeltaDexDir, "materials.json")));
            Assert.True(api.UpdateBenchmarks(Path.Combine(SeltaDexDir, "benchmarks.json"), "token"));
            Assert.True(api.UpdateBenchmarks2(Path.Combine(SeltaDexDir, "benchmarks2.json"), "token"));
            Assert.Contains("kgCO2ePerM2", File.ReadAllText(Path.Combine(SeltaDexDir, "benchmarks2.json")));
        }

        [Fact]
        public void ResourceLink_IsEmptyForAnUnknownResource()
        {
            // Known resources map to the service's resource page, while unknown ones give an empty
            // string.
            Assert.Equal(Service.BaseUrl + "resource/res-timber-clt", api.TestLcaProfile("res-timber-clt", "1.1"));
            Assert.Equal("", api.TestLcaProfile("res-none", "1.1"));
        }

        string ExportedSheet()
        {
            // Writes helpers.xlsx into SeltaDex/LCATest with UnitTypes.MM, the folder the helper
            // tests read from.
            new ExcelExport().FillSheet("helpers", TwoMaterials(), "Test", new List<string>(), 0, UnitTypes.MM);
            return Path.Combine(SeltaDexDir, "LCATest", "helpers.xlsx");
        }

        [Fact]
        public void TestHelpers_UploadAndFetchResults()
        {
            string sheet = ExportedSheet();

            // Uploading the exported sheet yields the same 2400 and 750 as the cached path.
            Assert.Equal(new[] { 2400.0, 750.0 }, api.TestGetResults(sheet, "Test", "1.1").Select(r => r.ResultAbsolute));
            api.TestWriteExcel(sheet, "Test", "1.1");
            api.TestWriteAll(sheet, "Test", "1.1");
            string results = Path.Combine(SeltaDexDir, "LCATest", "results.xls");
            // TestWriteExcel leaves results.xls beside the sheet, and it is read back here as one
            // row per material.
            Assert.Equal(2, new ExcelImport().GetCalculationResults(File.OpenRead(results)).Count());
            Assert.True(File.Exists(Path.Combine(SeltaDexDir, "LCATest", "resultsall.xls")));
        }
    }
}
