/*
 * Runs the Tekla exporter end to end on model files written for each test, then reads back the
 * .xls it leaves under the test's own %Appdata%. Each test builds JSON objects with Obj and hands
 * them to Export. Export points the exporter's config at a service URL and TEKLA_MODEL at the
 * model, then calls run(). The test then checks sheet rows through Rows and Texts, or the captured
 * Debug output. One test runs a live LcaServer.Service to check the upload; the others aim at a
 * closed port, so their uploads fail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SeltaDex;
using Xunit;

namespace SeltaDex.Tekla.Tests
{
    /// <summary>
    /// The Tekla exporter's job, start.run(), on model files read by the Tekla stand-in. It reports
    /// through Debug.Print only (no MessageBox), which these tests read with a trace listener.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Volume in m³ of one bar 20 mm across (radius 10) and 5000 mm long: π·100·5000 = 1 570
        /// 796 mm³, divided by 10⁹ gives about 0.0015708 m³.
        /// </summary>
        private const double BarOf20By5000 = Math.PI * 10 * 10 * 5000 / 1000000000;
        /// <summary>
        /// A fresh directory per test instance, and xUnit makes one instance per test, so one
        /// test's sheets and export folders never meet another's.
        /// </summary>
        private readonly string appdata = Path.Combine(Path.GetTempPath(), "tekla-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects what the exporter writes through Debug.Print, which reaches the trace listeners
        /// added below.
        /// </summary>
        private readonly StringWriter debug = new StringWriter();
        private readonly TextWriterTraceListener listener;

        public ExportTests()
        {
            Directory.CreateDirectory(appdata);
            // The exported sheet lands in a SeltatorTeklaExport folder under %Appdata%, so this
            // keeps every export inside the temporary directory.
            Environment.SetEnvironmentVariable("Appdata", appdata);
            listener = new TextWriterTraceListener(debug);
            Trace.Listeners.Add(listener);
            // These httpTask fields are static and outlive a test, so without this reset an
            // earlier test's upload result would decide these assertions.
            httpTask.errStatus = null;
            httpTask.SeltatorPostResponse = null;
        }

        public void Dispose()
        {
            // The listener is removed first, so later tests do not write into this test's writer.
            Trace.Listeners.Remove(listener);
            Directory.Delete(appdata, true);
        }

        [Fact]
        public void Export_WritesMergedSheetAndUploadsIt()
        {
            string store = Path.Combine(appdata, "store");
            string xls;
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            // The service listens on a free loopback port, reads its data from the data folder
            // beside the test binaries and stores uploads under store. Leaving the using block
            // stops it before the sheet is read.
            using (var service = new LcaServer.Service(FreePort(), data, store, new Dictionary<string, string>()))
            {
                service.Start();
                // Both rebars have father 1 and an empty material, so they should fold into one
                // row. The beam's VOLUME_NET of 900 000 000 mm³ should come out as 0.9 m³.
                xls = Export("export-job", service.BaseUrl,
                    Obj(1, "BEAM", "C30/37", report: ",\"VOLUME_NET\":900000000"),
                    Obj(10, "SINGLEREBAR", "", 1, "20", 0, ",\"LENGTH\":5000"),
                    Obj(11, "SINGLEREBAR", "", 1, "20", 0, ",\"LENGTH\":5000"));
            }

            List<IRow> rows = Rows(xls);
            // Rows skips the header, so two data rows means the two rebars merged.
            Assert.Equal(2, rows.Count);
            Assert.Equal(new[] { "BEAM-1", "G1", "C30/37", "M3", "BEAM" }, Texts(rows[0], 0, 1, 2, 4, 7));
            Assert.Equal(0.9, rows[0].GetCell(3).NumericCellValue, 9);
            // The merged row keeps the first rebar's name but carries the father's GUID G1. Its
            // quantity is the sum of both bars, 2 × 0.0015708 m³.
            Assert.Equal(new[] { "SINGLEREBAR-10", "G1", "", "M3", "Combined 2 rows" }, Texts(rows[1], 0, 1, 2, 4, 6));
            Assert.Equal(2 * BarOf20By5000, rows[1].GetCell(3).NumericCellValue, 12);
            // The upload counts as done when the path the exporter got back is the service's
            // stored copy and that copy matches the local sheet byte for byte.
            string stored = Path.Combine(store, "export-job.xls");
            Assert.Equal(stored, httpTask.SeltatorPostResponse);
            Assert.Equal(File.ReadAllBytes(xls), File.ReadAllBytes(stored));
        }

        /// <summary>
        /// The quantity comes from the property that fits the kind. Ten 30-bar group of 10 mm bars
        /// 1500 mm long gives π·25·1500·30 = 3 534 292 mm³, about 0.0035343 m³. A BREP takes VOLUME
        /// (2.4) over VOLUME_NET, a mesh reports its WEIGHT in kg, and an AREA of 24 000 000 mm² is
        /// 24 m².
        /// </summary>
        [Theory]
        [InlineData("REBARGROUP", "10", 30, ",\"LENGTH\":1500", 0.0035343, "M3")]
        [InlineData("BREP", "", 0, ",\"VOLUME_NET\":2300000000,\"VOLUME\":2400000000", 2.4, "M3")]
        [InlineData("REBARMESH", "", 0, ",\"WEIGHT\":68.3,\"VOLUME_NET\":8700000", 68.3, "KG")]
        [InlineData("SURFACE_TREATMENT", "", 0, ",\"AREA\":24000000", 24, "M2")]
        public void Quantity_FollowsTheObjectKind(string type, string size, int bars, string report, double quantity, string unit)
        {
            // Without a father the object yields exactly one row, and Single fails if the export
            // writes more.
            IRow row = Rows(Export("quantity", ClosedUrl(), Obj(1, type, "", null, size, bars, report))).Single();

            Assert.Equal(quantity, row.GetCell(3).NumericCellValue, 7);
            Assert.Equal(unit, row.GetCell(4).StringCellValue);
        }

        [Fact]
        public void Merge_JoinsRowsOfOneFatherKindAndMaterialOnly()
        {
            // Rebar 10 and treatments 20, 21 (SCREED) and 22 (TILES) belong to father 1; treatment
            // 23 belongs to father 2.
            string xls = Export("merge", ClosedUrl(),
                Obj(1, "BEAM", "C30/37"),
                Obj(2, "BEAM", "C30/37"),
                Obj(10, "SINGLEREBAR", "", 1, "20", 0, ",\"LENGTH\":5000"),
                Obj(20, "SURFACE_TREATMENT", "SCREED", 1, report: ",\"AREA\":2000000"),
                Obj(21, "SURFACE_TREATMENT", "SCREED", 1, report: ",\"AREA\":3000000"),
                Obj(22, "SURFACE_TREATMENT", "TILES", 1, report: ",\"AREA\":1000000"),
                Obj(23, "SURFACE_TREATMENT", "SCREED", 2, report: ",\"AREA\":4000000"));

            // Rows run father by father, each followed by its children. Only 20 and 21 share
            // father, kind and material, so they merge into 2 + 3 = 5 m² under the father's GUID
            // G1; children left unmerged keep their own GUID. Beams carry no volume and show 0,
            // and the rebar's empty material leaves two spaces.
            Assert.Equal(new[]
            {
                "BEAM-1 G1 C30/37 0",
                "SINGLEREBAR-10 G10  " + Math.Round(BarOf20By5000, 6).ToString(CultureInfo.InvariantCulture),
                "SURFACE_TREATMENT-20 G1 SCREED 5",
                "SURFACE_TREATMENT-22 G22 TILES 1",
                "BEAM-2 G2 C30/37 0",
                "SURFACE_TREATMENT-23 G23 SCREED 4"
            }, Rows(xls).Select(r => string.Join(" ", Texts(r, 0, 1, 2)) + " "
                + Math.Round(r.GetCell(3).NumericCellValue, 6).ToString(CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void EmptyModel_ExportsNothing()
        {
            Export("empty", ClosedUrl());

            // With no objects the exporter stops before it creates its output folder.
            Assert.Contains("No object found. No export", debug.ToString());
            Assert.False(Directory.Exists(Path.Combine(appdata, "SeltatorTeklaExport")));
        }

        [Fact]
        public void UnreadableObject_IsReportedAndExportsNothing()
        {
            // Size D20 is not a number, so reading the rebar throws. The valid beam is not written
            // either, because the whole export stops.
            Export("unreadable", ClosedUrl(), Obj(1, "BEAM", "C30/37"), Obj(10, "SINGLEREBAR", "", 1, "D20"));

            Assert.Contains("SeltaDex: Input string was not in a correct format", debug.ToString());
            Assert.False(Directory.Exists(Path.Combine(appdata, "SeltatorTeklaExport")));
        }

        [Fact]
        public void NoConnection_KeepsTheSheetAndSkipsTheUpload()
        {
            // The closed port makes the upload fail after the sheet is written.
            string xls = Export("offline", ClosedUrl(), Obj(1, "BEAM", "C30/37"));

            Assert.True(File.Exists(xls));
            // The expected text is read from the same config the exporter uses, so the test does
            // not depend on its wording.
            Assert.Contains("SeltaDex: " + readConfig.getConfigByKey("err_noconnection"), debug.ToString());
            // The failed connection leaves errStatus at the null set in the constructor.
            Assert.Null(httpTask.errStatus);
        }

        /// <summary>
        /// Points the exporter's seltadex.config at serviceUrl, opens a model of these objects and
        /// runs the export; gives the path of the .xls it writes.
        /// </summary>
        private string Export(string modelName, string serviceUrl, params string[] objects)
        {
            string config = Path.Combine(Path.GetDirectoryName(typeof(start).Assembly.Location), "seltadex.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "http://[^/\"]+/", serviceUrl));
            string model = Path.Combine(appdata, modelName + ".json");
            // The model's name becomes the sheet's file name, which the returned path relies on.
            // The version is what TeklaStructuresInfo reports.
            File.WriteAllText(model, "{\"name\":\"" + modelName + "\",\"version\":\"2023.0\",\"objects\":[" + string.Join(",", objects) + "]}");
            Environment.SetEnvironmentVariable("TEKLA_MODEL", model);

            new start().run();
            return Path.Combine(appdata, "SeltatorTeklaExport", modelName + ".xls");
        }

        private static string Obj(int id, string type, string material, int? father = null, string size = "", int bars = 0, string report = "")
        {
            // A report fragment must begin with a comma because it is appended after the GUID
            // entry. Father is left out when null. Every object is named TYPE-id, has GUID Gid and
            // is in phase 1.
            return "{\"id\":" + id + ",\"type\":\"" + type + "\",\"name\":\"" + type + "-" + id + "\",\"material\":\"" + material
                + "\",\"size\":\"" + size + "\",\"bars\":" + bars + (father.HasValue ? ",\"father\":" + father : "")
                + ",\"phase\":{\"number\":1,\"name\":\"Phase 1\"},\"report\":{\"GUID\":\"G" + id + "\"" + report + "}}";
        }

        private static List<IRow> Rows(string xls)
        {
            using (FileStream stream = File.OpenRead(xls))
            {
                ISheet sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                // Range(1, LastRowNum) skips header row 0; with LastRowNum 2 it reads rows 1 and
                // 2. ToList runs inside the using block, before the stream closes.
                return Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow).ToList();
            }
        }

        private static string[] Texts(IRow row, params int[] cells)
        {
            return cells.Select(c => row.GetCell(c).StringCellValue).ToArray();
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the operating system pick an unused port, which is released
            // again for the caller to bind.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>
        /// The address of a port nothing listens on.
        /// </summary>
        private static string ClosedUrl()
        {
            return "http://127.0.0.1:" + FreePort() + "/";
        }
    }
}
