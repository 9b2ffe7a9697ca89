/*
 * Writes a list of MaterialInfo records into a one-sheet .xlsx workbook using NPOI and saves it
 * under the user's roaming AppData folder. FillSheet first scans the list to decide which optional
 * columns exist, which fixes the column count, the position of WARNINGS and where additional
 * properties start. It then writes a header row and one row per material in the same column order.
 * Volume, quantity and comment cells are revisited once solidity is known, and FillGross appends a
 * gross-area row. The thread culture is switched to en-US while the workbook is built and is
 * restored on both exit paths; errors are shown in a message box and returned as text.
 */
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Seltator
{
    public class ExcelExport
    {
        /// <summary>
        /// Public list of column captions, kept in the exact mixed spelling listed here, such as
        /// serviceLife and specialRuleId next to upper-case names.
        /// </summary>
        public static readonly IEnumerable<string> RESERVED_WORDS = new List<string>
            {"CLASS", "MATERIAL", "QUANTITY", "QTY_TYPE",
            "THICKNESS_MM","THICKNESS_IN", "STRUCTURAL", "UNIT_PCS","LENGTH_M", "AREA_M2", "VOLUME_M3",
            "COMMENT", "CATEGORY", "FAMILY", "TYPE", "costPerUnit", "maintenanceCostPerUnit", "serviceLife", "OCLID", "SOLIDITY", "specialRuleId", "specialRuleShare" , "WARNINGS","MATERIALGROUP", "USERCLASSIFICATION","LENGTH_FT", "AREA_SQ_FT", "VOLUME_CU_FT", "VOLUME_CU_YD"};

        /// <summary>
        /// Returns "success" once the file is written, or the exception message after showing it in
        /// a message box; it never rethrows. name becomes the file name without extension, and
        /// revitVersion is appended to the LCA folder name. Each entry of additionalPropertiesNames
        /// adds one column read from MaterialInfo.ExtraInfo, and a grossArea above zero adds a
        /// summary row after the data.
        /// </summary>
        public string FillSheet(string name, List<MaterialInfo> materialList, string revitVersion, List<string> additionalPropertiesNames, double grossArea, UnitTypes thicknessUnits)
        {
            //get the user's regional settings to parse numbers accordingly
            System.Globalization.CultureInfo oldCI = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // 24 is the number of fixed columns before WARNINGS, CLASS through SOLIDITY at
                // indexes 0 to 23, when no optional column is present. Each optional column pushes
                // WARNINGS one place right, so columnNum always equals the WARNINGS index.
                var columnNum = 24;
                // Each flag is true if at least one material has the value, so a column appears
                // for every row or for none; an empty list leaves all these flags false.
                var addWarnings = materialList.Any(m => !String.IsNullOrEmpty(m.Warning));
                var addSpecificationColumn = materialList.Any(m => !String.IsNullOrEmpty(m.SpecificationKey));
                var addUnitCostColumn = materialList.Any(m => m.UnitCost != null);
                // Unlike the other optional columns, this flag is not derived from the data; while
                // it is false, the maintenanceCostPerUnit header and its per-row cell step are
                // skipped.
                var addAnnualMaintenanceCostColumn = false;
                var addServiceLifeColumn = materialList.Any(m => m.ServiceLife != null);

                if (addSpecificationColumn)
                    columnNum += 2;
                if (addUnitCostColumn)
                    columnNum++;
                if (addAnnualMaintenanceCostColumn)
                    columnNum++;
                if (addServiceLifeColumn)
                    columnNum++;
                // WARNINGS sits at columnNum and the additional properties follow from
                // columnNum+1, hence the +1. Example: with unit cost and specification present and
                // two extra properties, columnNum is 24+2+1 = 27 and columnCount is 27+2+1 = 30,
                // covering cells 0 to 29.
                var columnCount = columnNum + additionalPropertiesNames.Count() + 1;

                var sPath = Environment.ExpandEnvironmentVariables("%Appdata%") + "\\" + "SeltaDex" + "\\" + "LCA" + revitVersion;
                Directory.CreateDirectory(sPath);
                // The file goes into the LCA folder created just above; CreateDirectory does
                // nothing if the folder already exists, and FileMode.Create replaces an earlier
                // file with the same name.
                var tempExcelPath = Environment.ExpandEnvironmentVariables("%Appdata%") + "\\" + "SeltaDex" + "\\" + "LCA" + revitVersion + "\\" + name + ".xlsx";
                using (var fs = new FileStream(tempExcelPath, FileMode.Create, FileAccess.Write))
                {
                    // The culture is set only after the file has been opened. The previous
                    // culture, held in oldCI, is put back after the using block or in the catch.
                    Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                    var workbook = new XSSFWorkbook();
                    var sheet = workbook.CreateSheet("Material") as XSSFSheet;
                    var rowNumber = 0;
                    var row = sheet.CreateRow(rowNumber);
                    // Every cell up to columnCount is created first, so the index-based GetCell
                    // calls below always find a cell to write into.
                    for (int col = 0; col < columnCount; col++)
                        row.CreateCell(col);
                    var index = 0;
                    row.GetCell(index++).SetCellValue("CLASS");
                    row.GetCell(index++).SetCellValue("MATERIAL");
                    // The QUANTITY, VOLUME_M3 and COMMENT positions are remembered because data
                    // rows skip or overwrite these cells after the solidity check.
                    var QuantityColumn= index;
                    row.GetCell(index++).SetCellValue("QUANTITY");
                    row.GetCell(index++).SetCellValue("QTY_TYPE");
                    // Inches come first only for UnitTypes.In; MM and every other value put
                    // millimetres first, matching the branch on thicknessUnits in the data rows.
                    switch (thicknessUnits)
                    {
                        case UnitTypes.MM:
                            row.GetCell(index++).SetCellValue("THICKNESS_MM");
                            row.GetCell(index++).SetCellValue("THICKNESS_IN");
                            break;
                        case UnitTypes.In:
                            row.GetCell(index++).SetCellValue("THICKNESS_IN");
                            row.GetCell(index++).SetCellValue("THICKNESS_MM");
                            break;
                        default:
                            row.GetCell(index++).SetCellValue("THICKNESS_MM");
                            row.GetCell(index++).SetCellValue("THICKNESS_IN");
                            break;
                    }
                    row.GetCell(index++).SetCellValue("STRUCTURAL");
                    row.GetCell(index++).SetCellValue("COMPOSITE");
                    row.GetCell(index++).SetCellValue("LENGTH_M");
                    row.GetCell(index++).SetCellValue("LENGTH_FT");
                    row.GetCell(index++).SetCellValue("AREA_M2");
                    row.GetCell(index++).SetCellValue("AREA_SQ_FT");
                    var VolumeColumnNumber= index;
                    row.GetCell(index++).SetCellValue("VOLUME_M3");
                    row.GetCell(index++).SetCellValue("VOLUME_CU_FT");
                    row.GetCell(index++).SetCellValue("VOLUME_CU_YD");
                    row.GetCell(index++).SetCellValue("UNIT_PCS");
                    var commentColumn = index;
                    row.GetCell(index++).SetCellValue("COMMENT");
                    row.GetCell(index++).SetCellValue("CATEGORY");
                    row.GetCell(index++).SetCellValue("FAMILY");
                    row.GetCell(index++).SetCellValue("TYPE");
                    row.GetCell(index++).SetCellValue("MATERIALGROUP");
                    row.GetCell(index++).SetCellValue("USERCLASSIFICATION");
                    if (addUnitCostColumn)
                        row.GetCell(index++).SetCellValue("UNIT_COST");
                    if (addAnnualMaintenanceCostColumn)
                        row.GetCell(index++).SetCellValue("maintenanceCostPerUnit");
                    if (addServiceLifeColumn)
                        row.GetCell(index++).SetCellValue("serviceLife");
                    row.GetCell(index++).SetCellValue("OCLID");
                    row.GetCell(index++).SetCellValue("SOLIDITY");
                    if(addSpecificationColumn)
                    {
                        row.GetCell(index++).SetCellValue("specialRuleId");
                        // specialRuleShare is written without advancing index because the next
                        // header, WARNINGS, is placed by the fixed columnNum instead.
                        row.GetCell(index).SetCellValue("specialRuleShare");
                    }
                    
                    // The WARNINGS header is always written, even when no material has a warning;
                    // the data cells under it are filled only when addWarnings is true.
                    row.GetCell(columnNum).SetCellValue("WARNINGS");

                    var lastIndex = columnNum;

                    foreach (var property in additionalPropertiesNames)
                    {
                        // The pre-increment puts the first extra property at columnNum+1, right
                        // after WARNINGS. Captions are upper-cased, while the data lookup in
                        // ExtraInfo uses the names as given.
                        row.GetCell(++lastIndex).SetCellValue(property.ToUpper());
                    }
                    rowNumber++;
                    //data
                    foreach (MaterialInfo info in materialList)
                    {
                        // Each data row restarts at column 0 and must advance index in exactly the
                        // header's order, including the skipped cells, or every later value shifts
                        // under the wrong caption.
                        index = 0;
                        row = sheet.CreateRow(rowNumber);
                        for (int col = 0; col < columnCount; col++)
                            row.CreateCell(col);

                        row.GetCell(index++).SetCellValue(info.Class);
                        row.GetCell(index++).SetCellValue(info.Material);
                        row.GetCell(index++).SetCellValue(info.Quantity);
                        row.GetCell(index++).SetCellValue(info.Unit);
                        // Mirrors the header switch: only UnitTypes.In puts ThicknessIn first.
                        if (!thicknessUnits.Equals(UnitTypes.In))
                        {
                            row.GetCell(index++).SetCellValue(info.Thickness);
                            row.GetCell(index++).SetCellValue(info.ThicknessIn);
                        }
                        else
                        {
                            row.GetCell(index++).SetCellValue(info.ThicknessIn);
                            row.GetCell(index++).SetCellValue(info.Thickness);
                        }
                        row.GetCell(index++).SetCellValue(info.Structural);
                        row.GetCell(index++).SetCellValue(info.Composite);
                        row.GetCell(index++).SetCellValue(info.Length);
                        row.GetCell(index++).SetCellValue(info.LengthFt);
                        row.GetCell(index++).SetCellValue(info.Area);
                        row.GetCell(index++).SetCellValue(info.AreaSqFt);
                        // Skips VOLUME_M3, which is written after the solidity check through
                        // VolumeColumnNumber.
                        index++;
                        row.GetCell(index++).SetCellValue(info.VolumeCuFt);
                        row.GetCell(index++).SetCellValue(info.VolumeCuYd);
                        row.GetCell(index++).SetCellValue(info.Pcs);
                        // Skips COMMENT, which is filled later through commentColumn.
                        index++;
                        row.GetCell(index++).SetCellValue(info.Category);
                        row.GetCell(index++).SetCellValue(info.Family);
                        row.GetCell(index++).SetCellValue(info.Type);
                        row.GetCell(index++).SetCellValue(info.MaterialGroup);
                        row.GetCell(index++).SetCellValue(info.UserClassification);
                        if (addUnitCostColumn) //to avoid validation XML errors, empty columns are created on all rows
                        {
                            if (info.UnitCost != null)
                                row.GetCell(index).SetCellValue(info.UnitCost.Value);
                            index++;
                        }
                        if (addAnnualMaintenanceCostColumn)
                        {
                            if (info.AnnualMaintanceCost != null)
                                row.GetCell(index).SetCellValue(info.AnnualMaintanceCost.Value);
                            index++;
                        }
                        if (addServiceLifeColumn)
                        {
                            if (info.ServiceLife != null)
                                row.GetCell(index).SetCellValue(info.ServiceLife.Value);
                            index++;
                        }

                        // OCLID takes ResourceId. SOLIDITY stays blank when Solidity is null, but
                        // index still advances so the specification cells stay aligned.
                        row.GetCell(index++).SetCellValue(info.ResourceId);
                        if (info.Solidity != null)
                            row.GetCell(index).SetCellValue(info.Solidity.Value);
                        index++;
                        if (addSpecificationColumn)
                        {
                            row.GetCell(index++).SetCellValue(info.SpecificationKey);
                            // specialRuleShare is written at index without advancing, as it is the
                            // last column before WARNINGS; a null SpecificationValue leaves it
                            // empty.
                            if (info.SpecificationValue != null)
                                row.GetCell(index).SetCellValue(info.SpecificationValue.Value);
                        }
                         
                        // When any material has a warning, every row writes its Warning here,
                        // including rows whose warning is empty.
                        if (addWarnings)
                            row.GetCell(columnNum).SetCellValue(info.Warning);
                        if (info.Solidity != null)
                        {
                            // Solidity is treated as a percentage: Volume 2.0 with Solidity 40
                            // writes 0.8 to VOLUME_M3. QUANTITY, already written unscaled, is
                            // overwritten with the same scaling only when Unit is exactly "M3".
                            // The cubic feet and cubic yard cells keep their unscaled values.
                            row.GetCell(VolumeColumnNumber).SetCellValue(info.Volume * info.Solidity.Value / 100);
                            if (info.Unit.Equals("M3"))
                                row.GetCell(QuantityColumn).SetCellValue(info.Quantity * info.Solidity.Value / 100);
                            // The comment cell gets a resource format string filled with the
                            // solidity value, and also with the original comment when there is
                            // one.
                            if (String.IsNullOrEmpty(info.Comment))
                                row.GetCell(commentColumn).SetCellValue(string.Format(Resource.CommentSolidityEmptyFormat, info.Solidity.Value));
                            else
                                row.GetCell(commentColumn).SetCellValue(string.Format(Resource.CommentSolidityFormat, info.Comment, info.Solidity.Value));
                        }
                        else
                        {
                            // Without solidity, the raw volume and the comment are written as they
                            // are.
                            row.GetCell(VolumeColumnNumber).SetCellValue(info.Volume);
                            row.GetCell(commentColumn).SetCellValue(info.Comment);
                        }
                        // lastIndex is reset so each row's extra values land under the same
                        // headers; a key missing from ExtraInfo leaves its cell empty.
                        lastIndex = columnNum;
                        foreach (string extraInfoKey in additionalPropertiesNames)
                        {
                            lastIndex++;
                            if (info.ExtraInfo.ContainsKey(extraInfoKey))
                                row.GetCell(lastIndex).SetCellValue(info.ExtraInfo[extraInfoKey]);
                        }
                        rowNumber++;
                    }
                    // rowNumber here is the first free row index after the data.
                    FillGross(rowNumber, sheet, grossArea);
                    rowNumber = rowNumber + 2;

                    // The workbook is written to the stream inside the using block, so the file is
                    // complete and closed before the culture is restored and success is returned.
                    workbook.Write(fs);

                }
                Thread.CurrentThread.CurrentCulture = oldCI;
                return "success";
            }
            catch (Exception e)
            {
                Thread.CurrentThread.CurrentCulture = oldCI;
                MessageBox.Show(e.Message, "FillSheet");
                return e.Message;
            }

        }
        /// <summary>
        /// Does nothing for a zero or negative grossArea. Otherwise it creates row rowNumber empty
        /// as a gap and writes a four-cell SURFACE row at rowNumber+1 holding the area and the
        /// fixed unit m2. Example: after 10 data rows rowNumber is 11, so the summary lands on row
        /// index 12.
        /// </summary>
        private void FillGross(int rowNumber, XSSFSheet sheet, double grossArea)
        {
           
            if (grossArea <= 0)
                return;
            var columnCount = 4;
             
            sheet.CreateRow(rowNumber);
            var row = sheet.CreateRow(rowNumber + 1);
            for (int col = 0; col < columnCount; col++)
                row.CreateCell(col);
 
            row.GetCell(0).SetCellValue("SURFACE");
            row.GetCell(1).SetCellValue("Gross Internal Floor Area");
            row.GetCell(2).SetCellValue(grossArea);
            row.GetCell(3).SetCellValue("m2");
            
        }
    }
}
