// Stand-in for the LCA web service: the resource database, the kg CO2e factors and the calculation of
// an uploaded material sheet (results workbook and import page).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace LcaServer
{
    /// <summary>
    /// One row's result: the matched resource and its kg CO2e per unit and in total.
    /// </summary>
    public class RowResult
    {
        public string Status = "NOT_FOUND";
        public double Absolute;
        public double ByVolume;
        public string DataId = "";
        public string DataLabel = "none";
        public string Warning = "Resource not found";
    }

    /// <summary>
    /// The data folder: resource_dump.json (the resource database), factors.json (kg CO2e per unit
    /// for each resource id, upper-case unit keys) and benchmarks.json.
    /// </summary>
    public class Calculator
    {
        public static readonly string[] ResultHeader = { "CLASS", "IFCMATERIAL", "RESULT_STATUS", "RESULT_ABSOLUTE", "RESULT_BY_VOLUME",
            "DATA_ID", "DATA_LABEL", "WARNINGS", "THICKNESS", "UNIT", "TYPE", "USERCLASSIFICATION", "CATEGORY" };

        public readonly string DatabaseText;
        public readonly string BenchmarksText;
        public readonly JObject Database;
        public readonly Dictionary<string, Dictionary<string, double>> Factors;

        public Calculator(string dataDir)
        {
            DatabaseText = File.ReadAllText(Path.Combine(dataDir, "resource_dump.json"));
            BenchmarksText = File.ReadAllText(Path.Combine(dataDir, "benchmarks.json"));
            Database = JObject.Parse(DatabaseText);
            Factors = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "factors.json")))
                .ToObject<Dictionary<string, Dictionary<string, double>>>();
        }

        public IEnumerable<JObject> Resources => ((JArray)Database["resources"]).Cast<JObject>();

        /// <summary>The resource with this _id, or null.</summary>
        public JObject Find(string id) => Resources.FirstOrDefault(r => (string)r["_id"] == id);

        /// <summary>The factors of a resource by upper-case unit (empty when it has none).</summary>
        public Dictionary<string, double> UnitsOf(string id) =>
            Factors.TryGetValue(id, out var units) ? units : new Dictionary<string, double>();

        /// <summary>
        /// Finds the resource by id (OCLID) or else by its full name (MATERIAL, ignoring case); it
        /// counts only when a factor exists for the quantity type.
        /// </summary>
        public RowResult Calculate(string oclid, string material, string qtyType, double quantity)
        {
            var result = new RowResult();
            JObject resource = Find(oclid) ?? Resources.FirstOrDefault(r =>
                string.Equals((string)r["staticFullName"], material.Trim(), StringComparison.OrdinalIgnoreCase));
            if (resource == null || !UnitsOf((string)resource["_id"]).TryGetValue(qtyType.Trim().ToUpperInvariant(), out double factor))
                return result;
            result.Status = "SUCCESS";
            result.ByVolume = factor;
            result.Absolute = factor * quantity;
            result.DataId = (string)resource["_id"];
            result.DataLabel = (string)resource["staticFullName"];
            result.Warning = "";
            return result;
        }

        /// <summary>
        /// Reads the first sheet of an uploaded workbook: its header (upper-case) and the texts of the
        /// data rows, up to the first row whose CLASS and MATERIAL are blank; SURFACE rows are skipped.
        /// </summary>
        public static List<string[]> ReadUpload(string path, out string[] header)
        {
            var rows = new List<string[]>();
            using (var stream = File.OpenRead(path))
            {
                ISheet sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
                IRow headerRow = sheet.GetRow(0);
                int width = headerRow == null ? 0 : Math.Max(0, (int)headerRow.LastCellNum);
                header = Enumerable.Range(0, width).Select(c => Text(headerRow.GetCell(c)).Trim().ToUpperInvariant()).ToArray();
                int classCol = Array.IndexOf(header, "CLASS"), materialCol = MaterialColumn(header);
                for (int r = 1; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    string[] cells = Enumerable.Range(0, width).Select(c => row == null ? "" : Text(row.GetCell(c))).ToArray();
                    string cls = classCol < 0 ? "" : cells[classCol].Trim();
                    if (cls == "" && (materialCol < 0 || cells[materialCol].Trim() == ""))
                        break;
                    if (cls.ToUpperInvariant() != "SURFACE")
                        rows.Add(cells);
                }
            }
            return rows;
        }

        /// <summary>The result of one uploaded row, read by header name.</summary>
        public RowResult Calculate(string[] header, string[] row)
        {
            double.TryParse(Column(header, row, "QUANTITY"), NumberStyles.Float, CultureInfo.InvariantCulture, out double quantity);
            return Calculate(Column(header, row, "OCLID"), Column(header, row, "MATERIAL"), Column(header, row, "QTY_TYPE"), quantity);
        }

        /// <summary>The results workbook (legacy .xls) of an uploaded file, every cell written.</summary>
        public byte[] ResultsWorkbook(string uploadPath)
        {
            List<string[]> rows = ReadUpload(uploadPath, out string[] header);
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Results");
            IRow headerRow = sheet.CreateRow(0);
            for (int c = 0; c < ResultHeader.Length; c++)
                headerRow.CreateCell(c).SetCellValue(ResultHeader[c]);
            for (int r = 0; r < rows.Count; r++)
            {
                string[] row = rows[r];
                RowResult result = Calculate(header, row);
                object[] values = { Column(header, row, "CLASS"), Column(header, row, "MATERIAL"), result.Status, result.Absolute, result.ByVolume,
                    result.DataId, result.DataLabel, result.Warning, Column(header, row, "THICKNESS_MM").Trim(), Column(header, row, "QTY_TYPE"),
                    Column(header, row, "TYPE"), Column(header, row, "USERCLASSIFICATION"), Column(header, row, "CATEGORY") };
                IRow sheetRow = sheet.CreateRow(r + 1);
                for (int c = 0; c < values.Length; c++)
                {
                    if (values[c] is double number)
                        sheetRow.CreateCell(c, CellType.Numeric).SetCellValue(number);
                    else
                        sheetRow.CreateCell(c, CellType.String).SetCellValue((string)values[c]);
                }
            }
            using (var output = new MemoryStream())
            {
                workbook.Write(output);
                return output.ToArray();
            }
        }

        /// <summary>The import page: every column of the upload and each row's result.</summary>
        public string ImportPage(string uploadPath)
        {
            List<string[]> rows = ReadUpload(uploadPath, out string[] header);
            var html = new StringBuilder("<html><head><title>Import " + WebUtility.HtmlEncode(Path.GetFileName(uploadPath)) + "</title></head><body>\n");
            html.Append("<h1>Import of " + WebUtility.HtmlEncode(Path.GetFileName(uploadPath)) + "</h1>\n<table border=\"1\">\n");
            string[] resultColumns = { "RESULT_STATUS", "RESULT_BY_VOLUME", "RESULT_ABSOLUTE", "DATA_ID", "DATA_LABEL", "RESULT_WARNINGS" };
            html.Append(TableRow("th", header.Concat(resultColumns)));
            foreach (string[] row in rows)
            {
                RowResult result = Calculate(header, row);
                html.Append(TableRow("td", row.Concat(new[] { result.Status, Number(result.ByVolume), Number(result.Absolute),
                    result.DataId, result.DataLabel, result.Warning })));
            }
            return html.Append("</table>\n</body></html>\n").ToString();
        }

        /// <summary>The page of one resource: name, subtype, country and its factors per unit.</summary>
        public string ResourcePage(JObject resource)
        {
            string id = (string)resource["_id"];
            string subType = (string)Database["resourceSubTypes"]?[(string)resource["resourceSubType"] ?? ""] ?? (string)resource["resourceSubType"];
            string country = (string)Database["countries"]?[(string)resource["isoCountryCode"] ?? ""] ?? (string)resource["isoCountryCode"];
            var html = new StringBuilder("<html><head><title>" + WebUtility.HtmlEncode((string)resource["staticFullName"]) + "</title></head><body>\n");
            html.Append("<h1>" + WebUtility.HtmlEncode((string)resource["staticFullName"]) + "</h1>\n");
            html.Append("<p>Id: " + WebUtility.HtmlEncode(id) + "</p>\n<p>Subtype: " + WebUtility.HtmlEncode(subType) + "</p>\n");
            html.Append("<p>Country: " + WebUtility.HtmlEncode(country) + "</p>\n<table border=\"1\">\n");
            html.Append(TableRow("th", new[] { "Unit", "kg CO2e per unit" }));
            foreach (var unit in UnitsOf(id))
                html.Append(TableRow("td", new[] { unit.Key, Number(unit.Value) }));
            return html.Append("</table>\n</body></html>\n").ToString();
        }

        /// <summary>The materials list: each resource with its factors per unit.</summary>
        public string MaterialsJson() => new JArray(Resources.Select(r => new JObject
        {
            ["id"] = r["_id"],
            ["name"] = r["staticFullName"],
            ["subType"] = r["resourceSubType"],
            ["units"] = JObject.FromObject(UnitsOf((string)r["_id"]))
        })).ToString();

        /// <summary>The benchmarks grouped by building class.</summary>
        public string BenchmarksByClassJson()
        {
            var byClass = new JObject();
            foreach (JObject benchmark in JArray.Parse(BenchmarksText).Cast<JObject>())
                byClass[(string)benchmark["buildingClass"]] = new JObject { ["kgCO2ePerM2"] = benchmark["kgCO2ePerM2"] };
            return byClass.ToString();
        }

        /// <summary>MATERIAL, or IFCMATERIAL (the Tekla exporter's name) where a sheet has no MATERIAL.</summary>
        private static int MaterialColumn(string[] header) =>
            Array.IndexOf(header, header.Contains("MATERIAL") ? "MATERIAL" : "IFCMATERIAL");

        private static string Column(string[] header, string[] row, string name)
        {
            int index = name == "MATERIAL" ? MaterialColumn(header) : Array.IndexOf(header, name);
            return index < 0 ? "" : row[index];
        }

        private static string TableRow(string tag, IEnumerable<string> cells) =>
            "<tr>" + string.Concat(cells.Select(c => "<" + tag + ">" + WebUtility.HtmlEncode(c) + "</" + tag + ">")) + "</tr>\n";

        private static string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>A cell as text; numbers in invariant form ("200", "12.5"), a missing cell as "".</summary>
        private static string Text(ICell cell)
        {
            if (cell == null)
                return "";
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return Number(cell.NumericCellValue);
                case CellType.String:
                    return cell.StringCellValue ?? "";
                case CellType.Boolean:
                    return cell.BooleanCellValue ? "TRUE" : "FALSE";
                default:
                    return "";
            }
        }
    }
}
