/*
 * Reads spreadsheet streams with NPOI and turns their rows into result objects.
 * GetCalculationResults opens a legacy .xls (HSSF) workbook and finds the columns of the first
 * sheet by their upper-cased header names. It maps each later row to a CalculationResult with
 * typed fields, then gives every row its percentage of the summed absolute results. GetWorkBook2
 * opens an .xlsx (XSSF) workbook and stores each cell under its column's header in a
 * CalculationResult2. The private helpers reduce a cell to a string or a double and fall back to
 * empty or 0 for other cell types. WriteExcel parses an .xls stream and saves it to a file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Seltator {
    public class ExcelImport {

        /// <summary>
        /// The input is copied into memory and the workbook is read from the copy. Rows come back
        /// in sheet order, and an empty list is returned when the first sheet has nothing after the
        /// header row.
        /// </summary>
        public IEnumerable<CalculationResult> GetCalculationResults(Stream stream) {

            List<CalculationResult> list = new List<CalculationResult>();

            using(MemoryStream ms = new MemoryStream()) {
                stream.CopyTo(ms);
                ms.Position = 0;
                HSSFWorkbook hssfwb = new HSSFWorkbook(ms);

                ISheet sheet = hssfwb.GetSheetAt(0);
                // LastRowNum is the zero-based index of the last row, so a value below 1 means
                // there is at most a header row.
                if (sheet.LastRowNum < 1) return list;

                IRow headerRow = sheet.GetRow(0);

                // FindIndex gives a position in headerRow.Cells, which holds only the existing
                // cells. That position equals the column index only if the header has no gaps from
                // the first column. A header that is not found yields -1.
                int classIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "CLASS");
                int ifcMaterialIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "IFCMATERIAL");
                int resultStatusIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "RESULT_STATUS");
                int resultAbsoluteIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "RESULT_ABSOLUTE");
                int resultByVolumeIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "RESULT_BY_VOLUME");
                int idDataIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "DATA_ID");
                int dataLabelIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "DATA_LABEL");
                int intensityQuintileIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "INTENSITY_QUINTILE");
                int absoluteShareQuintileIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "ABSOLUTE_SHARE_QUINTILE");
                int warningIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "WARNINGS");
                int thicknessIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "THICKNESS");
                int unitIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "UNIT");
                int typeIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "TYPE");
                int userClassificationIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "USERCLASSIFICATION");
                int categoryIndx = headerRow.Cells.FindIndex(c => c.StringCellValue.ToUpper() == "CATEGORY");

                // Running total of ResultAbsolute over all data rows, used afterwards to derive
                // each row's share.
                double sum = 0;

                // remove the headers row
                for (int rowIndx = 1; rowIndx < sheet.LastRowNum + 1; rowIndx++) {
                    IRow row = sheet.GetRow(rowIndx);
                    // A row with no cells at all is not stored in the sheet and is skipped.
                    if (row == null) continue;
                    CalculationResult calculationResult = new CalculationResult();

                    // row.Cells holds only the cells that exist, so every cell up to the header's
                    // width is made to exist first; a blank cell then keeps later positions on
                    // the header indexes.
                    for (int col = 0; col < headerRow.LastCellNum; col++) row.GetCell(col, MissingCellPolicy.CREATE_NULL_AS_BLANK);
                    calculationResult.Class = GetStringResult(row.Cells[classIndx]);
                    calculationResult.IFCMaterial = GetStringResult(row.Cells[ifcMaterialIndx]);
                    calculationResult.ResultStatus = GetStringResult(row.Cells[resultStatusIndx]);
                    // Anything other than a numeric cell, including a formula, reads as 0.
                    calculationResult.ResultAbsolute = GetNumericResult(row.Cells[resultAbsoluteIndx]);
                    calculationResult.ResultByVolume = GetNumericResult(row.Cells[resultByVolumeIndx]);
                    calculationResult.IdData = GetStringResult(row.Cells[idDataIndx]);
                    calculationResult.DataLabel = GetStringResult(row.Cells[dataLabelIndx]);
                    calculationResult.IntensityQuintile = GetNumericResult(row.Cells, intensityQuintileIndx);
                    calculationResult.AbsoluteShareQuintile = GetNumericResult(row.Cells, absoluteShareQuintileIndx);
                    calculationResult.Warning = GetStringResult(row.Cells, warningIndx);
                    // Thickness is read only from text cells, so a numeric cell gives "" and ends
                    // as invalid with Thickness -1.
                    string thickness = GetStringResult(row.Cells, thicknessIndx);
                    calculationResult.Unit = GetStringResult(row.Cells, unitIndx);
                    calculationResult.Type = GetStringResult(row.Cells, typeIndx);
                    calculationResult.UserClassification = GetStringResult(row.Cells, userClassificationIndx);
                    calculationResult.Category = GetStringResult(row.Cells, categoryIndx);

                    double tryThickness = 0.0;

                    // This parse uses the current culture and is separate from the one below. "0"
                    // or unparsable text leaves 0, which marks the thickness as invalid.
                    double.TryParse(thickness, out tryThickness);
                    calculationResult.IsValidThickness = (tryThickness != 0);

                    // -1 stays as the marker for a blank thickness cell.
                    double thicknessDouble = -1;
                    if (thickness.Trim() != "") {
                        // Commas are swapped for dots and parsed in the invariant culture, so "2,5"
                        // and "2.5" both give 2.5 whatever the current culture. An unparsable
                        // value leaves Thickness at 0, while a blank cell keeps -1.
                        double.TryParse(thickness.Replace(",","."), NumberStyles.Float, CultureInfo.InvariantCulture, out thicknessDouble);
                    }
                    calculationResult.Thickness = thicknessDouble;

                    // Negative values are added as well and lower the total.
                    sum += calculationResult.ResultAbsolute;
                    list.Add(calculationResult);

                }

                // Example: absolute results 1 and 3 give a sum of 4 and shares of 25.0 and 75.0.
                if (sum > 0) list.ForEach(r => r.PercentOfTotal = Math.Round((r.ResultAbsolute * 100.0) / sum, 1));
                // The last row takes whatever remains of 100 after the rounded shares of the
                // others, so the column always sums to exactly 100. Example: three equal rows
                // round to 33.3 each and the last becomes 33.4. Without a positive total every
                // share stays 0.
                if (sum > 0 && list.Count > 1) list.Last().PercentOfTotal = 100 - list.Take(list.Count - 1).Sum(r => r.PercentOfTotal);

                return list;
            }
        }


        /// <summary>
        /// Any failure to open the stream as .xlsx, for example for an .xls file, returns an empty
        /// list instead of throwing.
        /// </summary>
        public IEnumerable<CalculationResult2> GetWorkBook2(Stream stream) {

            List<CalculationResult2> list = new List<CalculationResult2>();

            using (MemoryStream ms = new MemoryStream()) {
                stream.CopyTo(ms);
                ms.Position = 0;
                XSSFWorkbook xssfwb = null;
                try {
                    xssfwb = new XSSFWorkbook(ms);
                } catch {
                    return list;
                }

                ISheet sheet = xssfwb.GetSheetAt(0);
                if (sheet.LastRowNum < 1) return list;

                IRow headerRow = sheet.GetRow(0);
                // Header texts are kept in the order of the existing header cells. The lookup by
                // ColumnIndex below therefore matches only when the header has no gaps from the
                // first column.
                List<string> headers = new List<string>();
                foreach (var cell in headerRow.Cells) {
                    headers.Add(cell.StringCellValue); 
                }
                // remove the headers row
                for (int rowIndx = 1; rowIndx < sheet.LastRowNum + 1; rowIndx++) {
                    IRow row = sheet.GetRow(rowIndx);
                    if (row == null) continue;
                    CalculationResult2 calculationResult = new CalculationResult2();
                    // Only the cells that exist in the row are visited, so a row's dictionary can
                    // hold fewer keys than there are headers.
                    for (int cellIdx = 0; cellIdx < row.Cells.Count; cellIdx++) {
                        // The value is keyed by the header of the cell's column, so a missing cell
                        // leaves out only its own header. Duplicate header names make Add throw,
                        // and a cell beyond the last header goes out of range.
                        calculationResult.Values.Add(headers[row.Cells[cellIdx].ColumnIndex], GetResult(row.Cells[cellIdx])); 
                    }
                    list.Add(calculationResult);
                }
                return list;
            }
        }

        /// <summary>
        /// The cell must not be null. GetCalculationResults creates blank cells for every header
        /// column beforehand, so this holds there.
        /// </summary>
        private static double GetNumericResult(ICell cell) {
            if (cell.CellType == CellType.Numeric) return cell.NumericCellValue;

            return 0;
        }

        /// <summary>
        /// An index of -1 stands for a header that was not found and gives 0 instead of a lookup.
        /// </summary>
        private static double GetNumericResult(List<ICell> cells, int index) {
            if (index >= 0) {
                ICell cell = cells[index];
                if (cell.CellType == CellType.Numeric) return cell.NumericCellValue;
            }

            return 0;
        }

        /// <summary>
        /// Numbers, booleans and formulas all come back as an empty string; only text cells give
        /// their value.
        /// </summary>
        private static string GetStringResult(ICell cell) {
            if (cell.CellType == CellType.String) return cell.StringCellValue;

            return string.Empty;
        }

        private static string GetStringResult(List<ICell> cells, int index) {
            if (index >= 0) {
                ICell cell = cells[index];
                if (cell.CellType == CellType.String) return cell.StringCellValue;
            }

            return string.Empty;
        }

        /// <summary>
        /// Numbers come back as a boxed double and booleans as a bool. Formula, error, blank and
        /// unknown cells all give an empty string rather than a cached or error value.
        /// </summary>
        public static object GetResult(ICell cell) { 
            
            switch (cell.CellType) { 
                case CellType.Blank:
                    return string.Empty; 
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Formula:
                    return string.Empty;
                case CellType.Error:
                    return string.Empty;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Unknown:
                    return string.Empty;
            }

            // Reached only for a cell type that none of the cases above names.
            return string.Empty;

        }

        /// <summary>
        /// The stream must hold a valid .xls workbook, since it is parsed before writing.
        /// FileMode.Create replaces any existing file at filePath.
        /// </summary>
        public void WriteExcel(Stream stream, string filePath) {

            using(MemoryStream ms = new MemoryStream()) {
                stream.CopyTo(ms);
                ms.Position = 0;
                IWorkbook wb = new HSSFWorkbook(ms);

                using (FileStream fileData = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
                    wb.Write(fileData);
                }
            }

        }
    }
}
