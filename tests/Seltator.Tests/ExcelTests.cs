/*
 * Tests the spreadsheet export of material rows and the import of result sheets, working only with
 * files and in-memory streams. The constructor points the Appdata environment variable at a fresh
 * temporary folder, where the export writes its workbook, and Dispose deletes that folder. Export
 * writes through FillSheet and reopens the first sheet with NPOI; ResultsSheet builds an .xls
 * results workbook in memory for the import. The asserted column positions are fixed: 25 columns
 * by default, more when any material has optional fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Seltator.Tests
{
    /// <summary>
    /// The sheet export and the results import, without the service.
    /// </summary>
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// Named with a GUID, so each test instance gets a folder of its own.
        /// </summary>
        readonly string appdata = Path.Combine(Path.GetTempPath(), "seltator-excel-" + Guid.NewGuid().ToString("N"));

        public ExcelTests()
        {
            Directory.CreateDirectory(appdata);
            // The export's file path is read back from below this folder; the variable is
            // process-wide and stays set until the next test changes it.
            Environment.SetEnvironmentVariable("Appdata", appdata);
        }

        public void Dispose()
        {
            Directory.Delete(appdata, true);
        }

        /// <summary>
        /// One concrete slab row: 10 m3, 200 mm or 7.87 in thick, with solidity, costs and extra
        /// info left at their defaults for the tests to change.
        /// </summary>
        static MaterialInfo Concrete()
        {
            return new MaterialInfo(0, 0)
            {
                Class = "SLAB", Material = "Ready-mix concrete C30/37", Quantity = 10, Unit = "M3", Volume = 10, Thickness = 200,
                ThicknessIn = 7.87, ResourceId = "res-concrete-c30", Comment = "", Category = "SLAB", Family = "", Type = "generic",
                MaterialGroup = "", UserClassification = ""
            };
        }

        ISheet Export(List<MaterialInfo> materials, List<string> extra, double grossArea, UnitTypes thickness)
        {
            // FillSheet reports success by returning the text "success"; the written file is then
            // read back from disk.
            Assert.Equal("success", new ExcelExport().FillSheet("export", materials, "X", extra, grossArea, thickness));
            using (var stream = File.OpenRead(Path.Combine(appdata, "SeltaDex", "LCAX", "export.xlsx")))
                return new XSSFWorkbook(stream).GetSheetAt(0);
        }

        static string[] Header(ISheet sheet)
        {
            return sheet.GetRow(0).Cells.Select(c => c.StringCellValue).ToArray();
        }

        [Fact]
        public void Export_WritesTheFixedColumnsAndTheGrossArea()
        {
            ISheet sheet = Export(new List<MaterialInfo> { Concrete() }, new List<string>(), 120, UnitTypes.MM);

            string[] header = Header(sheet);
            // Without optional fields there are 25 columns, the last three being OCLID, SOLIDITY
            // and WARNINGS at indices 22 to 24.
            Assert.Equal(25, header.Length);
            Assert.Equal(new[] { "CLASS", "MATERIAL", "QUANTITY", "QTY_TYPE", "THICKNESS_MM", "THICKNESS_IN" }, header.Take(6));
            Assert.Equal(new[] { "OCLID", "SOLIDITY", "WARNINGS" }, header.Skip(22));
            IRow row = sheet.GetRow(1);
            Assert.Equal(200, row.GetCell(4).NumericCellValue);
            // Column 12 holds the 10 m3 volume and column 22 the resource id.
            Assert.Equal(10, row.GetCell(12).NumericCellValue);
            Assert.Equal("res-concrete-c30", row.GetCell(22).StringCellValue);
            // Row 2 stays empty, separating the material rows from the gross area row at index 3.
            Assert.Null(sheet.GetRow(2).GetCell(0));
            Assert.Equal(new object[] { "SURFACE", "Gross Internal Floor Area", 120.0, "m2" },
                sheet.GetRow(3).Cells.Select(ExcelImport.GetResult));
        }

        [Fact]
        public void Export_PutsTheThicknessOfTheChosenUnitFirstAndNoGrossRowForZeroArea()
        {
            ISheet sheet = Export(new List<MaterialInfo> { Concrete() }, new List<string>(), 0, UnitTypes.In);

            // With inches chosen, THICKNESS_IN moves to column 4 and holds 7.87; a zero gross area
            // writes no area row, so the last row is the material row at index 1.
            Assert.Equal(new[] { "THICKNESS_IN", "THICKNESS_MM" }, Header(sheet).Skip(4).Take(2));
            Assert.Equal(7.87, sheet.GetRow(1).GetCell(4).NumericCellValue);
            Assert.Equal(1, sheet.LastRowNum);

            sheet = Export(new List<MaterialInfo> { Concrete() }, new List<string>(), 0, UnitTypes.International);
            Assert.Equal(new[] { "THICKNESS_MM", "THICKNESS_IN" }, Header(sheet).Skip(4).Take(2));
            Assert.Equal(200, sheet.GetRow(1).GetCell(4).NumericCellValue);
        }

        [Fact]
        public void Export_AddsOptionalColumnsOnlyWhenAMaterialHasThem()
        {
            MaterialInfo costly = Concrete();
            costly.UnitCost = 95;
            costly.ServiceLife = 50;
            costly.SpecificationKey = "rule-7";
            costly.SpecificationValue = 0.5;
            costly.Warning = "check";
            costly.ExtraInfo["Floor"] = "2";
            MaterialInfo plain = Concrete();
            plain.Class = "COLUMN";

            // Only the first material has optional values, yet the columns are added for the whole
            // sheet.
            ISheet sheet = Export(new List<MaterialInfo> { costly, plain }, new List<string> { "Floor" }, 0, UnitTypes.MM);

            string[] header = Header(sheet);
            // The optional columns are interleaved with the default three: eight columns from
            // index 22, ending with the extra key Floor written as FLOOR.
            Assert.Equal(new[] { "UNIT_COST", "serviceLife", "OCLID", "SOLIDITY", "specialRuleId", "specialRuleShare", "WARNINGS", "FLOOR" },
                header.Skip(22));
            IRow first = sheet.GetRow(1);
            // The unset solidity reads back as an empty string at column 25.
            Assert.Equal(new object[] { 95.0, 50.0, "res-concrete-c30", string.Empty, "rule-7", 0.5, "check", "2" },
                first.Cells.Skip(22).Select(ExcelImport.GetResult));
            IRow second = sheet.GetRow(2);
            // The plain row has blank cells at 22 (UNIT_COST) and 29 (FLOOR).
            Assert.Equal(CellType.Blank, second.GetCell(22).CellType);
            Assert.Equal(CellType.Blank, second.GetCell(29).CellType);
        }

        [Fact]
        public void Export_ScalesVolumeAndCubicQuantityBySolidity()
        {
            MaterialInfo commented = Concrete();
            commented.Solidity = 40;
            commented.Comment = "hollow core";
            MaterialInfo byMass = Concrete();
            byMass.Unit = "KG";
            byMass.Solidity = 50;

            // A cubic row at 40% solidity gives quantity 10 × 0.4 = 4 and volume 4; a kilogram row
            // at 50% keeps the mass of 10 and only its volume becomes 5.
            ISheet sheet = Export(new List<MaterialInfo> { commented, byMass }, new List<string>(), 0, UnitTypes.MM);

            IRow first = sheet.GetRow(1);
            Assert.Equal(4, first.GetCell(2).NumericCellValue);
            Assert.Equal(4, first.GetCell(12).NumericCellValue);
            // The solidity note follows an existing comment after a semicolon, or starts the
            // comment with a capital when there is none.
            Assert.Equal("hollow core; solidity 40%", first.GetCell(16).StringCellValue);
            Assert.Equal(40, first.GetCell(23).NumericCellValue);
            IRow second = sheet.GetRow(2);
            Assert.Equal(10, second.GetCell(2).NumericCellValue);
            Assert.Equal(5, second.GetCell(12).NumericCellValue);
            Assert.Equal("Solidity 50%", second.GetCell(16).StringCellValue);
        }

        /// <summary>
        /// A data row keeps index r + 1 even when earlier rows are skipped, so a null row leaves a
        /// gap in the sheet.
        /// </summary>
        static MemoryStream ResultsSheet(params object[][] rows)
        {
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Results");
            string[] header = { "CLASS", "IFCMATERIAL", "RESULT_STATUS", "RESULT_ABSOLUTE", "RESULT_BY_VOLUME", "DATA_ID", "DATA_LABEL", "THICKNESS", "UNIT" };
            IRow head = sheet.CreateRow(0);
            for (int i = 0; i < header.Length; i++) head.CreateCell(i).SetCellValue(header[i]);
            // A null row or value is left out of the sheet, as a spreadsheet leaves out empty rows and cells.
            for (int r = 0; r < rows.Length; r++)
            {
                if (rows[r] == null) continue;
                IRow row = sheet.CreateRow(r + 1);
                for (int i = 0; i < rows[r].Length; i++)
                {
                    // Doubles become numeric cells and other values string cells.
                    if (rows[r][i] is double d) row.CreateCell(i).SetCellValue(d);
                    else if (rows[r][i] != null) row.CreateCell(i).SetCellValue((string)rows[r][i]);
                }
            }
            var stream = new MemoryStream();
            workbook.Write(stream);
            // The written bytes go into a new stream starting at position 0, ready for reading.
            return new MemoryStream(stream.ToArray());
        }

        static object[] Row(double absolute, string thickness)
        {
            // One SLAB row of concrete in M3, with the given absolute result and thickness text.
            return new object[] { "SLAB", "Concrete", "SUCCESS", absolute, 1.0, "id", "label", thickness, "M3" };
        }

        [Fact]
        public void Import_ReadsResultsAndGivesTheLastRowTheRestOfTheShares()
        {
            List<CalculationResult> results = new ExcelImport().GetCalculationResults(
                ResultsSheet(Row(1, "200"), Row(1, ""), Row(1, "0"))).ToList();

            // Three results of 1 give 33.3% each for the first two, and the last gets the rest,
            // 100 − 66.6 = 33.4; rounding to 10 places hides floating-point noise.
            Assert.Equal(new[] { 33.3, 33.3, 33.4 }, results.Select(r => Math.Round(r.PercentOfTotal, 10)));
            // Thickness text "200" gives 200 and is valid; empty text gives −1 and "0" gives 0,
            // neither of them valid.
            Assert.Equal(new[] { 200.0, -1.0, 0.0 }, results.Select(r => r.Thickness));
            Assert.Equal(new[] { true, false, false }, results.Select(r => r.IsValidThickness));
            Assert.Equal("", results[0].Warning);
            Assert.Equal(0, results[0].IntensityQuintile);
        }

        [Fact]
        public void Import_ReadsDecimalThicknessesAndCellsByColumnAndSkipsEmptyRows()
        {
            object[] noMaterial = Row(2, "2.5");
            noMaterial[1] = null;

            // The null first row leaves sheet row 1 absent; only the second row is read, and its
            // missing IFCMATERIAL cell comes back as an empty string.
            CalculationResult result = new ExcelImport().GetCalculationResults(ResultsSheet(null, noMaterial)).Single();

            Assert.Equal(2.5, result.Thickness);
            Assert.Equal(("", "SUCCESS", 2.0, "M3"), (result.IFCMaterial, result.ResultStatus, result.ResultAbsolute, result.Unit));
        }

        [Fact]
        public void Import_OfZeroResultsLeavesEveryShareAtZero()
        {
            List<CalculationResult> results = new ExcelImport().GetCalculationResults(ResultsSheet(Row(0, ""), Row(0, ""))).ToList();

            // A zero total leaves every share at 0 rather than dividing by it, and a sheet with
            // only the header gives no results.
            Assert.Equal(new[] { 0.0, 0.0 }, results.Select(r => r.PercentOfTotal));
            Assert.Empty(new ExcelImport().GetCalculationResults(ResultsSheet()));
        }

        [Fact]
        public void GenericImport_MapsEachRowByHeaderAndCopyKeepsTheWorkbook()
        {
            new ExcelExport().FillSheet("generic", new List<MaterialInfo> { Concrete() }, "X", new List<string>(), 0, UnitTypes.MM);
            string path = Path.Combine(appdata, "SeltaDex", "LCAX", "generic.xlsx");

            // GetWorkBook2 maps each data row to a dictionary keyed by header text, with QUANTITY
            // read back as a number.
            CalculationResult2 row = new ExcelImport().GetWorkBook2(File.OpenRead(path)).Single();
            Assert.Equal("Ready-mix concrete C30/37", row.Values["MATERIAL"]);
            Assert.Equal(10.0, row.Values["QUANTITY"]);
            // Bytes that form no workbook give an empty result rather than an exception.
            Assert.Empty(new ExcelImport().GetWorkBook2(new MemoryStream(new byte[] { 1, 2, 3 })));

            var gapped = new XSSFWorkbook();
            ISheet sheet = gapped.CreateSheet("Material");
            // Header at row 0 and data at row 2 leave row 1 absent; the data row also has no
            // MATERIAL cell.
            foreach (int r in new[] { 0, 2 })
            {
                sheet.CreateRow(r).CreateCell(0).SetCellValue(r == 0 ? "CLASS" : "SLAB");
                sheet.GetRow(r).CreateCell(2).SetCellValue(r == 0 ? "QUANTITY" : "7");
            }
            sheet.GetRow(0).CreateCell(1).SetCellValue("MATERIAL");
            var gappedFile = new MemoryStream();
            gapped.Write(gappedFile);
            CalculationResult2 gappedRow = new ExcelImport().GetWorkBook2(new MemoryStream(gappedFile.ToArray())).Single();
            // Only cells present in the data row appear, and the text "7" stays a string.
            Assert.Equal(new Dictionary<string, object> { ["CLASS"] = "SLAB", ["QUANTITY"] = "7" }, gappedRow.Values);

            string copy = Path.Combine(appdata, "copy.xls");
            // WriteExcel saves the stream as a file, which reads back with the same result of 7.
            new ExcelImport().WriteExcel(ResultsSheet(Row(7, "")), copy);
            Assert.Equal(7, new ExcelImport().GetCalculationResults(File.OpenRead(copy)).Single().ResultAbsolute);
        }
    }
}
