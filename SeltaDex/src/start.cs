/*
 * Drives one export pass. Every object of the eleven listed model types in the open model becomes
 * a teklaMaterialExportInfo row, and the rows are written to a spreadsheet through
 * teklaExcelSheet. If that succeeds and a test URL can be opened, the file is handed to httpTask
 * for upload. Quantities are reported in cubic metres, in square metres for surface treatments, or
 * in kilograms for rebar meshes, and each row carries its unit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace SeltaDex
{
    /// <summary>
    /// Collects material rows for every listed model object type, writes them to an .xls file under
    /// %AppData%\SeltatorTeklaExport, and uploads that file.
    /// </summary>
    public class start
    {
        /// <summary>
        /// Output rows, one per model object, appended by getMaterialInfoNew and read once by
        /// fillSheet.
        /// </summary>
        private List<teklaMaterialExportInfo> teklaMaterialList = new List<teklaMaterialExportInfo>();
        /// <summary>
        /// objectList mirrors objectTypeList as names, index for index; only objectTypeList drives
        /// the queries in run.
        /// </summary>
        private List<string> objectList = new List<string>();
        private List<ModelObject.ModelObjectEnum> objectTypeList = new List<ModelObject.ModelObjectEnum>();

        public void run()
        {
            // count accumulates over all types and is never reset, so each "Anzahl" print includes
            // objects of the earlier types.
            int count = 0;

            fillObjectList();

            Debug.Print("start " + DateTime.Now.Hour.ToString() + "." + DateTime.Now.Minute.ToString() + "." + DateTime.Now.Second.ToString());
            string current_dir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Debug.Print(current_dir);
            // Model connects to the running Tekla Structures instance; every query and the model
            // name below go through it.
            Tekla.Structures.Model.Model TeklaModel = new Tekla.Structures.Model.Model();
            try
            {
               
                //Objekte abfragen 
                foreach (ModelObject.ModelObjectEnum objectType in objectTypeList)
                {
                    ModelObjectEnumerator myEnumerator = TeklaModel.GetModelObjectSelector().GetAllObjectsWithType(objectType);
                    foreach (ModelObject modelObject in myEnumerator)
                    {
                        
                            if (modelObject != null)
                            {
                                getMaterialInfoNew(modelObject, objectType.ToString());
                                count = count + 1;
                            }
                    
                       
                        
                    }
                    
                    Debug.Print(objectType.ToString());
                    Debug.Print("Anzahl: " + count.ToString());
                }
            }
            catch (Exception e)
            {
                Debug.Print("SeltaDex: " + e.Message);
                return;
            }
            //Export to Excel
            if (teklaMaterialList.Count > 0)
            {
                Debug.Print("End sammel " + DateTime.Now.Hour.ToString() + "." + DateTime.Now.Minute.ToString() + "." + DateTime.Now.Second.ToString());


                teklaExcelSheet excelSheet = new teklaExcelSheet();
                // %Appdata% expands to the roaming application data folder; Windows variable names
                // are case-insensitive, so the odd casing still matches.
                string exportFolder = System.Environment.ExpandEnvironmentVariables("%Appdata%");
                
                exportFolder += "\\SeltatorTeklaExport";

                if (!Directory.Exists(exportFolder))
                {
                    Directory.CreateDirectory(exportFolder);
                }
                // filePath has no extension. checkFileSize and the upload append ".xls"
                // themselves, so the sheet is expected at filePath + ".xls".
                string filePath = exportFolder + "\\" + TeklaModel.GetInfo().ModelName;
                string check = excelSheet.fillSheet(filePath, teklaMaterialList);

                // fillSheet returns "success" or an error text, which is only printed.
                if (check == "success")
                {
                    if (CheckForInternetConnection())
                    {
                        // An oversized file only logs the configured message; the upload is still
                        // attempted afterwards.
                        if (!checkFileSize(filePath))
                        {
                            string check_value = readConfig.getConfigByKey("err_excelsize");
                            Debug.Print("SeltaDex: " + check_value);
                        }
                        // The model name plus ".xls" becomes the uploaded file name, and the
                        // running program version is passed on for the browser URL.
                        string check_http = httpTask.startHttpTask(filePath + ".xls", TeklaModel.GetInfo().ModelName + ".xls", TeklaStructuresInfo.GetCurrentProgramVersion());
                        if (check_http != "success") {
                            Debug.Print("Failed to Automatically Send Data");
                        }
                    }
                    else
                    {
                        string check_value = readConfig.getConfigByKey("err_noconnection");
                        Debug.Print("SeltaDex: " + check_value);
                    }
                }
                else
                {
                    Debug.Print("SeltaDex: " + check);
                }
            }
            else
            {
                Debug.Print("No object found. No export");
            }
            Debug.Print("end " + DateTime.Now.Hour.ToString() + "." + DateTime.Now.Minute.ToString() + "." + DateTime.Now.Second.ToString());
        }

        /// <summary>
        /// Each type added here is queried once in run, and its enum name becomes the category
        /// string that getMaterialInfoNew branches on.
        /// </summary>
        private void fillObjectList()
        {
            objectList.Add("BEAM");
            objectTypeList.Add(ModelObject.ModelObjectEnum.BEAM);
            objectList.Add("POLYBEAM");
            objectTypeList.Add(ModelObject.ModelObjectEnum.POLYBEAM);
            objectList.Add("CONTOURPLATE");
            objectTypeList.Add(ModelObject.ModelObjectEnum.CONTOURPLATE);
            objectList.Add("SURFACE_TREATMENT");
            objectTypeList.Add(ModelObject.ModelObjectEnum.SURFACE_TREATMENT);
            objectList.Add("SINGLEREBAR");
            objectTypeList.Add(ModelObject.ModelObjectEnum.SINGLEREBAR);
            objectList.Add("REBARGROUP");
            objectTypeList.Add(ModelObject.ModelObjectEnum.REBARGROUP);
            objectList.Add("REBARMESH");
            objectTypeList.Add(ModelObject.ModelObjectEnum.REBARMESH);
            objectList.Add("CIRCLEREBAR");
            objectTypeList.Add(ModelObject.ModelObjectEnum.CIRCLEREBAR);
            objectList.Add("CIRCLE_REBARGROUP");
            objectTypeList.Add(ModelObject.ModelObjectEnum.CIRCLE_REBARGROUP);
            objectList.Add("CURVED_REBARGROUP");
            objectTypeList.Add(ModelObject.ModelObjectEnum.CURVED_REBARGROUP);
            objectList.Add("BREP");
            objectTypeList.Add(ModelObject.ModelObjectEnum.BREP);
        }

        /// <summary>
        /// Reads the report properties shared by all objects, adjusts volume, names and parent link
        /// according to cat (the enum name from run), and appends one row. Lengths and volumes
        /// arrive in millimetre units, so volumes are divided by 10^9 and areas by 10^6.
        /// </summary>
        public void getMaterialInfoNew(ModelObject modelObject, string cat)
        {
            string comment = "";
            double width = 0;
            double height = 0;
            double length = 0;
            double meshLenght = 0;
            double meshWidth = 0;
            string meshType = "";
            double weight = 0;
            double volume = 0;
            double thickness = 0;
            string thicknessStr = "";
            string uuid = "";
            int phaseNumber = 0;
            string elemnentPhaseName = "";
            string elemnentPhaseComment = "";
            string parentUUID = "";
            string materialString = "";
            string elementName = "";
            string partStarNumber = "";
            string profile = "";
            string partClass = "";
            // The default unit is M3; REBARMESH switches to KG and SURFACE_TREATMENT to M2.
            string unit = "M3";

            Debug.Print(cat);
            teklaMaterialExportInfo info = new teklaMaterialExportInfo();
            if (modelObject != null)
            {


                //分解 材料信息
                modelObject.GetReportProperty("comment", ref comment);
                modelObject.GetReportProperty("WIDTH", ref width);
                modelObject.GetReportProperty("THICKNESS", ref thickness);
                modelObject.GetReportProperty("HEIGHT", ref height);
                modelObject.GetReportProperty("LENGTH", ref length);
                modelObject.GetReportProperty("WEIGHT", ref weight);
                modelObject.GetReportProperty("VOLUME_NET", ref volume);

                // 10^9 mm³ make one m³, so a net volume of 2,500,000,000 becomes 2.5.
                volume = volume / 1000000000;
                modelObject.GetReportProperty("GUID", ref uuid);
                Tekla.Structures.Model.Phase phase;
                modelObject.GetPhase(out phase);
                phaseNumber = phase.PhaseNumber;
                elemnentPhaseName = phase.PhaseName;
                elemnentPhaseComment = phase.PhaseComment;

                if (cat == "BREP")
                {
                    var brep = (Tekla.Structures.Model.Brep)modelObject;
                    // BREP replaces the net volume with the VOLUME property, converted from mm³ to
                    // m³ like the others.
                    brep.GetReportProperty("VOLUME", ref volume);
                    volume = volume / 1000000000;
                }
                // A single bar is treated as a cylinder, π·r²·LENGTH, with r half the numeric
                // Size, and this replaces VOLUME_NET. Example: Size "20" and length 3000 give
                // π·100·3000/10^9 ≈ 0.000942 m³. An empty Size gives r = 0 and volume 0, while a
                // non-numeric Size throws.
                if (cat == "SINGLEREBAR" || cat == "CIRCLEREBAR")
                {
                    var singleRebar = (Tekla.Structures.Model.SingleRebar)modelObject;
                    string rebarSize = singleRebar.Size;
                    double r = 0;
                    if (rebarSize != "")
                    {
                        r = double.Parse(rebarSize, CultureInfo.InvariantCulture) / 2;
                    }
                    volume = Math.PI * r * r * length / 1000000000;
                    elementName = singleRebar.Name;
                    ModelObject parent = singleRebar.Father;
                    if (parent != null)
                    {
                        parent.GetReportProperty("GUID", ref parentUUID);
                        Debug.Print("Fahter " + parentUUID);
                    }
                    
                }

                // A group multiplies the one-bar cylinder by GetNumberOfRebars; a count of 0 keeps
                // the one-bar volume. Example: 10 bars of Size "12" with length 2000 give
                // 10·π·36·2000/10^9 ≈ 0.00226 m³.
                if (cat == "REBARGROUP")
                {
                    var rebarGroup = (RebarGroup) modelObject;
                    string rebarSize = rebarGroup.Size;
                    double r = 0;
                    int number = 0;
                    if (rebarSize != "")
                    {
                        r = double.Parse(rebarSize, CultureInfo.InvariantCulture) / 2;
                    }
                    volume = Math.PI * r * r * length / 1000000000;
                    elementName = rebarGroup.Name;
                    number = rebarGroup.GetNumberOfRebars();
                    if (number != 0)
                    {
                        volume = number * volume;
                    }
                    ModelObject parent = rebarGroup.Father;
                    if (parent != null)
                    {
                        parent.GetReportProperty("GUID", ref parentUUID);
                        Debug.Print("Fahter " + parentUUID);
                    }

                }

                // Same cylinder-times-count rule as REBARGROUP, using the group's LENGTH report
                // property.
                if (cat == "CURVED_REBARGROUP")
                {
                    var curvedRebarGroup = (CurvedRebarGroup) modelObject;
                    string rebarSize = curvedRebarGroup.Size;
                    double r = 0;
                    int number = 0;
                    if (rebarSize != "")
                    {
                        r = double.Parse(rebarSize, CultureInfo.InvariantCulture) / 2;
                    }
                    volume = Math.PI * r * r * length / 1000000000;
                    elementName = curvedRebarGroup.Name;
                    number = curvedRebarGroup.GetNumberOfRebars();
                    if (number != 0)
                    {
                        volume = number * volume;
                    }
                    ModelObject parent = curvedRebarGroup.Father;
                    if (parent != null)
                    {
                        parent.GetReportProperty("GUID", ref parentUUID);
                        Debug.Print("Fahter " + parentUUID);
                    }
                }

                // Same cylinder-times-count rule as REBARGROUP; the parent GUID is taken without a
                // debug print.
                if (cat == "CIRCLE_REBARGROUP")
                {
                    var circleRebarGroup = (CircleRebarGroup) modelObject;
                    string rebarSize = circleRebarGroup.Size;
                    double r = 0;
                    int number = 0;
                    if (rebarSize != "")
                    {
                        r = double.Parse(rebarSize, CultureInfo.InvariantCulture) / 2;
                    }
                    volume = Math.PI * r * r * length / 1000000000;
                    elementName = circleRebarGroup.Name;
                    number = circleRebarGroup.GetNumberOfRebars();
                    if (number != 0)
                    {
                        volume = number * volume;
                    }
                    ModelObject parent = circleRebarGroup.Father;
                    if (parent != null)
                    {
                        parent.GetReportProperty("GUID", ref parentUUID);
                    }
                }

                // Meshes put their WEIGHT into the volume column with unit KG and also record mesh
                // length, width and type.
                if (cat == "REBARMESH")
                {
                    var rebarMesh = (RebarMesh) modelObject;
                    elementName = rebarMesh.Name;
                    unit = "KG";
                    volume = weight;
                    meshLenght = rebarMesh.Length;
                    meshWidth = rebarMesh.Width;
                    meshType = rebarMesh.MeshType.ToString();
                    ModelObject parent = rebarMesh.Father;
                    if (parent != null)
                    {
                        parent.GetReportProperty("GUID", ref parentUUID);
                        Debug.Print("Fahter " + parentUUID);
                    }
                }

                // The profile string is tried as a whole-number thickness. Anything
                // Convert.ToInt32 rejects, such as "PL20" or "20.5", goes to thicknessStr, and
                // thickness keeps the THICKNESS report value.
                if (cat == "CONTOURPLATE")
                {
                    var contourPlate = (ContourPlate) modelObject;
                    Debug.Print(contourPlate.Profile.ProfileString);
                    try
                    {
                        thickness = Convert.ToInt32(contourPlate.Profile.ProfileString);
                    }
                    catch
                    {
                        thicknessStr = contourPlate.Profile.ProfileString;
                    }
                }

                // AREA is in mm², so 4,000,000 becomes 4 m². Material, name and class come from
                // the treatment itself because the Part branch below skips this category.
                if (cat == "SURFACE_TREATMENT")
                {
                    var surface = (SurfaceTreatment) modelObject;
                    materialString = surface.Material.MaterialString;
                    elementName = surface.Name;
                    partClass = surface.Class;
                    double area = 0;
                    surface.GetReportProperty("AREA", ref area);
                    volume = area / 1000000;
                    unit = "M2";
                    Debug.Print(area.ToString());
                    ModelObject parent = surface.Father;
                    if (parent != null)
                    {
                        parent.GetReportProperty("GUID", ref parentUUID);
                        Debug.Print("Fahter " + parentUUID);
                    }
                }

                info.assamlyID = "";
                info.Comment = comment;
                info.Width = width;
                info.Height = height;
                info.Length = length;
                info.Weight = weight;
                info.Volume = volume;
                info.Thickness = thickness;
                info.thicknessStr = thicknessStr;
                info.unit = unit;
                modelObject.GetReportProperty("PROFILESTRING", ref profile);
                info.Profile = profile;
                info.Uuid = uuid;
                // An object with no parent GUID lists its own GUID as parent, which the relation
                // check below turns into "0".
                if (parentUUID != "")
                {
                    info.ParentUUID = parentUUID;
                }
                else
                {
                    info.ParentUUID = uuid;
                }

                info.PhaseNumber = phaseNumber;
                info.PhaseName = elemnentPhaseName;
                info.PhaseComment = elemnentPhaseComment;
                info.ID = modelObject.Identifier.ID;
                info.category = cat;
                // For any object that is a Part, material, name, start number and class are taken
                // from the Part and replace values set above. Surface treatments are excluded so
                // their own values stay.
                if (cat != "SURFACE_TREATMENT")
                {
                    var part = modelObject as Part;
                    if (part != null)
                    {
                        materialString = part.Material.MaterialString;
                        elementName = part.Name;
                        partStarNumber = part.PartNumber.StartNumber.ToString();
                        partClass=part.Class;
                    }
                }
                info.material = materialString;
                info.elementName = elementName;
                info.partStarNumber = partStarNumber;
                info.partClass = partClass;
                info.MeshLenght = meshLenght;
                info.MeshWidth = meshWidth;
                info.MeshType = meshType;
                // relation is "0" for an object that is its own parent and "1" when a distinct
                // parent GUID was found.
                if (info.ParentUUID == info.Uuid)
                {
                    info.relation = "0";
                }
                else
                {
                    info.relation = "1";
                }
                teklaMaterialList.Add(info);
            }
        }

        /// <summary>
        /// Sums π·r²·LENGTH over Objects and adds each bar to rebarList. The result stays in mm³,
        /// without the 10^9 division used elsewhere. Every item must be a SingleRebar, because the
        /// foreach casts it.
        /// </summary>
        public double getSumVolumeRebarBush(ModelObjectEnumerator Objects, List<SingleRebar> rebarList)
        {
            double sumNetVolume = 0;
            double length = 0;
            int number = 0;
            foreach (SingleRebar rebar in Objects)
            {
                if (rebar != null)
                {
                    rebarList.Add(rebar);
                    string dia = rebar.Size;
                    double r = 0;
                    if (dia != "")
                    {
                        r = double.Parse(dia, CultureInfo.InvariantCulture) / 2;
                    }

                    rebar.GetReportProperty("LENGTH", ref length);
                    sumNetVolume = sumNetVolume + Math.PI * r * r * length;
                    number++;
                }
            }
            Debug.Print(number.ToString());
            return sumNetVolume;
        }

        /// <summary>
        /// True when filePath + ".xls" is at most 16,777,216 bytes (16 MiB). FileInfo.Length throws
        /// if the file does not exist.
        /// </summary>
        public bool checkFileSize(string filePath)
        {
            double fileSIZE = new System.IO.FileInfo(filePath + ".xls").Length;
            if (fileSIZE > 16777216)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Treats the network as reachable when the configured openweb_url can be opened; the
        /// stream is opened and disposed without being read, and any exception gives false.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    Debug.Print(readConfig.getConfigByKey("openweb_url"));
                    using (client.OpenRead(readConfig.getConfigByKey("openweb_url")))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
