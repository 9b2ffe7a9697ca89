using Tekla.Structures.Model;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace SeltaDex
{
    /// <summary>
    /// Creating teklaExcelSheet
    /// </summary>
    public class teklaExcelSheet
    {
        private HSSFWorkbook wb;
        private HSSFSheet sh;
        /// <summary>
        /// All rows, header included, get exactly this many cells; the column writes below assume
        /// indexes 0 to 11 exist.
        /// </summary>
        private int cellCount = 12;
        private int combinedRowCount = 0;

        /// <summary>
        /// to fill data in excel sheet programatically
        /// </summary>
        /// <returns>success/string</returns>
        public string fillSheet(string name, List<teklaMaterialExportInfo> teklaMaterialList)
        {
            string filepath = name + ".xls";
            try
            {
                // FileMode.Create overwrites any existing file with the same name.
                using (FileStream stream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                {
                    wb = new HSSFWorkbook();
                    sh = (HSSFSheet)wb.CreateSheet("Material");



                    string mergeKey = ""; string previousMergeKey = "";
                    int rowIndex = 0;


                    // Row 0 is the header; data rows start at 1 and rowIndex is always the next free row.
                    IRow headerRow = sh.CreateRow(rowIndex);

                    //cells creation number is 12, we can add more in future
                    for (int j = 0; j < cellCount; j++)
                    {
                        headerRow.CreateCell(j);

                    }

                    sh.GetRow(rowIndex).GetCell(0).SetCellValue("CLASS");
                    sh.GetRow(rowIndex).GetCell(1).SetCellValue("Element Uuid");
                    sh.GetRow(rowIndex).GetCell(2).SetCellValue("IFCMATERIAL");
                    sh.GetRow(rowIndex).GetCell(3).SetCellValue("QUANTITY");
                    sh.GetRow(rowIndex).GetCell(4).SetCellValue("QTY_TYPE");
                    sh.GetRow(rowIndex).GetCell(5).SetCellValue("Phasename");
                    sh.GetRow(rowIndex).GetCell(6).SetCellValue("Comment");
                    sh.GetRow(rowIndex).GetCell(7).SetCellValue("Category");
                    sh.GetRow(rowIndex).GetCell(8).SetCellValue("Width");
                    sh.GetRow(rowIndex).GetCell(9).SetCellValue("Height");
                    sh.GetRow(rowIndex).GetCell(10).SetCellValue("Length");
                    sh.GetRow(rowIndex).GetCell(11).SetCellValue("Thickness");
                    rowIndex++;



                    //sorting the material list according to ParentUUID, Relation, Category, Material and Uuid
                    // The sort key is one concatenated string, so field boundaries are not kept;
                    // merging below still needs equal ParentUUID, category and material to land
                    // next to each other, which only holds while they stay adjacent in this key.
                    List<teklaMaterialExportInfo> sortedMaterialList = teklaMaterialList.OrderBy(x => x.ParentUUID + x.relation + x.category + x.material + x.Uuid).ToList();

                    teklaMaterialExportInfo combinerInfo = null;
                    foreach (teklaMaterialExportInfo item in sortedMaterialList)
                    {
                        //We don't need to combine the row element if it's a 0. Previous row has to be written as is.
                        //rows with relation 0 like Concrete-beam or Finish are just writen without combining.
                        if (item.relation == "0")
                        {
                            // A pending merged row is flushed first so rows keep sorted order and
                            // the group is not broken across a standalone item.
                            if (combinerInfo != null)
                            {
                                WriteToExcel(combinerInfo, rowIndex);
                                rowIndex++;
                                combinerInfo = null;
                            }
                            WriteToExcel(item, rowIndex);
                            rowIndex++;
                        }
                        else
                        {
                            //for rows with relation not Equal to 0, that is Profiles and Plate,
                            //The given conditions are to combine the rows with the same Material and Category with numbers as volumes.
                            //This also applies to plates for linen, mineral and other unspecified wools
                            mergeKey = item.ParentUUID + item.category + item.material;
                            if (combinerInfo == null)
                            {
                                // Starts at 1 and is incremented after the sums, so it reaches 2
                                // once the first item is added.
                                combinedRowCount = 1;
                                combinerInfo = new teklaMaterialExportInfo();
                                combinerInfo.elementName = item.elementName;
                                combinerInfo.ParentUUID = item.ParentUUID;
                                combinerInfo.material = item.material;
                                combinerInfo.unit = item.unit;
                                combinerInfo.PhaseName = item.PhaseName;
                                combinerInfo.Comment = item.Comment;
                                combinerInfo.Uuid = item.Uuid;
                                combinerInfo.category = item.category;
                            }
                            else
                            {
                                // The merge key leaves out relation, so two non-zero relations
                                // with the same parent, category and material merge into one row.
                                previousMergeKey = combinerInfo.ParentUUID + combinerInfo.category + combinerInfo.material;

                                if (mergeKey != previousMergeKey)
                                {

                                    WriteToExcel(combinerInfo, rowIndex);
                                    rowIndex++;
                                    combinedRowCount = 1;
                                    combinerInfo = new teklaMaterialExportInfo();
                                    combinerInfo.elementName = item.elementName;
                                    combinerInfo.ParentUUID = item.ParentUUID;
                                    combinerInfo.material = item.material;
                                    combinerInfo.unit = item.unit;
                                    combinerInfo.PhaseName = item.PhaseName;
                                    combinerInfo.Comment = item.Comment;
                                    combinerInfo.Uuid = item.Uuid;
                                    combinerInfo.category = item.category;
                                }
                                else
                                {
                                    // combinedRowCount is still the count before this item, so two
                                    // merged items read "Combined 1 rows"; the increment comes
                                    // later.
                                    combinerInfo.Comment = "Combined " + combinedRowCount.ToString() + " rows";
                                    // A merged row is identified by its parent in column 1.
                                    combinerInfo.Uuid = combinerInfo.ParentUUID;
                                }
                            }
                            // Width, height, length and thickness are summed like volume, so two
                            // 100 mm plates merge into a row with width 200.
                            combinerInfo.Volume += item.Volume;
                            combinerInfo.Width += item.Width;
                            combinerInfo.Height += item.Height;
                            combinerInfo.Length += item.Length;
                            combinerInfo.Thickness += item.Thickness;
                            combinerInfo.thicknessStr += item.thicknessStr;
                            combinedRowCount++;
                        }
                    }
                    // The last pending group is only written here; without this the final merged
                    // row would be lost.
                    if (combinerInfo != null)
                    {
                        WriteToExcel(combinerInfo, rowIndex);

                    }

                    // The workbook lives only in memory until this write; an exception before it
                    // leaves the created file empty.
                    wb.Write(stream);
                    // The caller's list is emptied on both success and failure, so it cannot be
                    // reused after this call.
                    sortedMaterialList.Clear();
                    teklaMaterialList.Clear();

                    return "success";
                }
            }
            catch (System.Exception e)
            {
                teklaMaterialList.Clear();              
                return e.Message;
            }
        }

        /// <summary>
        /// Overwrites row n if it already exists, so callers must pass increasing row numbers.
        /// </summary>
        public void WriteToExcel(teklaMaterialExportInfo info, int n)
        {
            IRow row = sh.CreateRow(n);
            for (int j = 0; j < cellCount; j++)
            {
                row.CreateCell(j);
            }

            sh.GetRow(n).GetCell(0).SetCellValue(info.elementName);
            sh.GetRow(n).GetCell(1).SetCellValue(info.Uuid);
            sh.GetRow(n).GetCell(2).SetCellValue(info.material);
            // The QUANTITY column holds Volume, summed for merged rows.
            sh.GetRow(n).GetCell(3).SetCellValue(info.Volume);
            sh.GetRow(n).GetCell(4).SetCellValue(info.unit);
            sh.GetRow(n).GetCell(5).SetCellValue(info.PhaseName);
            sh.GetRow(n).GetCell(6).SetCellValue(info.Comment);
            sh.GetRow(n).GetCell(7).SetCellValue(info.category);
            sh.GetRow(n).GetCell(8).SetCellValue(info.Width);
            sh.GetRow(n).GetCell(9).SetCellValue(info.Height);
            sh.GetRow(n).GetCell(10).SetCellValue(info.Length);
            sh.GetRow(n).GetCell(11).SetCellValue(info.Thickness);
        }

    }
}
