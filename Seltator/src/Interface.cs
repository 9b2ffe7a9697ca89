/*
 * Computes embodied-impact results for building materials, either locally from a cache of
 * per-material impact values or by exporting the materials to an Excel workbook and sending it to
 * a cloud service through the Http helper. StartCalculationRequest reads the cache from disk and
 * checks it. If every material is already cached it ranks and returns results at once through
 * UpdateResults. Otherwise it uploads the workbook, remembers the materials and returns null.
 * GetCalculationResult, called later on the same instance, downloads and parses the results, adds
 * entries for the remembered materials to the cache and writes it back to disk. The remaining
 * public members set the security token and pass a single request on to Http.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using NPOI.SS.UserModel;
using RestSharp;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Windows.Forms;
using Seltator.Properties;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Seltator
{
    /// <summary>
    /// Both fields are instance state, so the materials from an upload are only cached when the
    /// later GetCalculationResult call uses this same object.
    /// </summary>
    public class Interface
    {
        /// <summary>
        /// Maps a material's category, class, name, type, unit and thickness to the result data id,
        /// data label, impact per unit, user classification, result status and warning, in that
        /// tuple order, as filled by GetCalculationResult.
        /// </summary>
        Dictionary<CacheKey, Tuple<string, string, double, string, string, string>> dictApiCache;
        /// <summary>
        /// Materials from the last upload in StartCalculationRequest; GetCalculationResult reads
        /// them to decide which downloaded results go into the cache, and skips caching while this
        /// is null.
        /// </summary>
        List<MaterialInfo> apimaterials;

        /// <summary>
        /// Starts the calculation request.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="materials">List of materials.</param>
        /// <param name="revitversion">The revitversion.</param>
        /// <param name="pluginversion">The pluginversion.</param>
        /// <param name="addPropnames">The addpropnames.</param>
        /// <param name="grossArea">The grossarea.</param>
        /// <param name="thicknessUnits">The thicknessUnits.</param>
        /// <param name="securitytoken">The securitytoken.</param>
        /// <param name="originatingsystem">The originatingsystem.</param>
        /// <param name="bypassCache">whether or not to bypass the cache</param>
        /// <returns>List&lt;CalculationResult&gt;.</returns>
        public IEnumerable<CalculationResult> StartCalculationRequest(string fileName,
            List<MaterialInfo> materials, string revitversion, string pluginversion, List<string> addPropnames,
            double grossArea, UnitTypes thicknessUnits, string securitytoken, string originatingsystem, bool bypassCache)
        {
            //-- Set the security token
            Http.getSecurityToken(securitytoken, originatingsystem);
            // Stays false only when every material is found in the cache and the caller did not
            // ask to bypass it.
            bool updateNeeded = false;                
            //--Check if material not in memory cache, then read cache
            DeserializeCache();
            // DeserializeCache leaves the field untouched when no cache file exists, so the first
            // run starts with an empty dictionary here.
            if (dictApiCache == null) dictApiCache = new Dictionary<CacheKey, Tuple<string, string, double, string, string, string>>();
            // An empty list skips the check, leaves updateNeeded false and yields an empty result
            // list from UpdateResults unless the cache is bypassed.
            int materialsCount = materials.Count;
            if (materialsCount > 0)
            {
                foreach (var mi in materials)
                {
                    // Compares all six key fields against every cached key; one material without
                    // an entry is enough to send the whole list to the cloud.
                    var key_exist = dictApiCache.Keys
                        .Any(p => p.Category == mi.Category
                                  && p.Class == mi.Class
                                  && p.Name == mi.Material
                                  && p.Type == mi.Type
                                  && p.Unit == mi.Unit
                                  && p.Thickness == mi.Thickness);
                    if (!key_exist)
                    {
                        updateNeeded = true;
                    }
                }
            }
            // Set to true if bypassing the cache
            if (bypassCache)
            {
                updateNeeded = true;
            }

            
            //If found result in chache use cache
            if (!updateNeeded)
            {
                // Every material has a cache entry here, so UpdateResults can take each impact
                // value without calling the service.
                return UpdateResults(materials);
            }
            else
            { //Else call cloud for result
                // Sends the whole material list, not only the uncached ones, because the upload
                // and the later cache fill both work on the full list.
                ExcelExport excelexport = new ExcelExport();
                try
                {
                    //Fill import excelsheet
                    excelexport.FillSheet(fileName, materials, revitversion, addPropnames, grossArea, thicknessUnits);
                    // Builds the workbook path as %AppData%\SeltaDex\LCA plus the Revit version,
                    // then a folder holding the file name with .xlsx, from the same revitversion
                    // and fileName given to FillSheet.
                    string excelPath = Environment.ExpandEnvironmentVariables("%Appdata%") + "\\SeltaDex\\LCA" + revitversion + "\\" + fileName + ".xlsx";
                    //Fetch filename from path
                    fileName = System.IO.Path.GetFileName(excelPath);

                    // The upload does not return results; they are fetched afterwards by
                    // GetCalculationResult.
                    Http.CallFileUpload(excelPath, true, pluginversion, false);

                    // Kept so GetCalculationResult can tie the downloaded results back to these
                    // materials when filling the cache.
                    apimaterials = materials;
                    // A null return on this path means results must be requested later, not that
                    // the request failed.
                    return null;
                }
                catch (Exception ex)
                {
                    // Errors from building or uploading the workbook are shown to the user and
                    // also end in a null return.
                    MessageBox.Show(ex.Message, "StartCalculationRequest");
                    return null;
                }

            }
        }

        /// <summary>
        /// Works in two passes over the materials: the first only sums all impacts into
        /// TotalResult, the second builds one CalculationResult per material. Percent shares and
        /// the two quintile rankings are then filled in afterwards, since both need the complete
        /// set.
        /// </summary>
        private IEnumerable<CalculationResult> UpdateResults(List<MaterialInfo> materials)
        {
            // Shared across loop iterations, so quantity keeps its last value when a unit matches
            // none of the cases below.
            double quantity = 0.0;
            double ImpactPerUnit = 0.0;
            double TotalResult = 0.0;
            // Hold the results to rank, keyed per material, with total impact and impact per unit
            // as values respectively.
            Dictionary<QuintileKey, double> dicResult = new Dictionary<QuintileKey, double>();
            Dictionary<QuintileKey, double> dicResultByVol = new Dictionary<QuintileKey, double>();

            try
            {
                // Any exception while building results is shown in a message box and ends in a
                // null return.
                List<CalculationResult> CalcResults = new List<CalculationResult>();
                dicResult = new Dictionary<QuintileKey, double>();
                dicResultByVol = new Dictionary<QuintileKey, double>();

                foreach (MaterialInfo item in materials)
                {
                    // Item3 of the cached tuple is the impact per unit of the material's own unit.
                    ImpactPerUnit = dictApiCache.FirstOrDefault(p => p.Key.Category == item.Category && p.Key.Class == item.Class && p.Key.Name == item.Material && p.Key.Type == item.Type
                    && p.Key.Unit == item.Unit && p.Key.Thickness == item.Thickness).Value.Item3;
                    //---
                    switch (item.Unit)
                    {
                        // Picks the quantity field that matches the cached unit string, metric or
                        // imperial, so impact per unit times quantity gives the total impact.
                        case "M3": quantity = item.Volume;
                            break;
                        case "M2": quantity = item.Area;
                            break;
                        case "M": quantity = item.Length;
                            break;
                        case "KG": quantity = item.Mass;
                            break;
                        case "UNIT": quantity = item.Pcs;
                            break;
                        //Imperial---
                        case "FT": quantity = item.LengthFt;
                            break;
                        case "SQ FT": quantity = item.AreaSqFt;
                            break;
                        case "CU FT": quantity = item.VolumeCuFt;
                            break;
                        case "CU YD": quantity = item.VolumeCuYd;
                            break;
                        default:
                            break;
                    }
                    // For example, an impact of 0.25 per M3 times a volume of 40 M3 gives 10,
                    // which is added to the total used for percent shares.
                    double result = ImpactPerUnit * quantity;
                    TotalResult += result;
                }

                foreach (MaterialInfo item in materials)
                {
                    // Same lookup as in the first pass, but this time the id, label, status and
                    // warning are needed too.
                    var matres = dictApiCache.FirstOrDefault(p => p.Key.Category == item.Category && p.Key.Class == item.Class && p.Key.Name == item.Material && p.Key.Type == item.Type
                    && p.Key.Unit == item.Unit && p.Key.Thickness == item.Thickness);
                    string matresId = matres.Value.Item1;
                    string matresName = matres.Value.Item2;
                    ImpactPerUnit = matres.Value.Item3;
                    string resultStatus = matres.Value.Item5;
                    string warning = matres.Value.Item6;

                    switch (item.Unit)
                    {
                        case "M3": quantity = item.Volume;
                            break;
                        case "M2": quantity = item.Area;
                            break;
                        case "M": quantity = item.Length;
                            break;
                        case "KG": quantity = item.Mass;
                            break;
                        case "UNIT": quantity = item.Pcs;
                            break;
                        //Imperial---
                        case "FT": quantity = item.LengthFt;
                            break;
                        case "SQ FT": quantity = item.AreaSqFt;
                            break;
                        case "CU FT": quantity = item.VolumeCuFt;
                            break;
                        case "CU YD": quantity = item.VolumeCuYd;
                            break;
                        default:
                            break;
                    }

                    //Get material properties
                    string name = item.Material;
                    string category = item.Category;
                    string type = item.Type;
                    string classif = item.Class;
                    // Results carry a lower-case unit, while the cache keys and the switch above
                    // use the upper-case form.
                    string unit = item.Unit.ToLower();
                    double thickness = item.Thickness;

                    double result = ImpactPerUnit * quantity;
                    bool isThicknessvalid = item.IsValidThickness;
                    //---Post-cache fetch variables
                    double PercentOfTotal = 0.0;
                    // Placeholders only; the percent share and both quintiles are set once all
                    // results exist.
                    int IntensityQuintile = 0;
                    int AbsoluteShareQuintile = 0;
                    string userClassification = item.UserClassification;

                    // Ignored materials still appear in the output but are left out of both
                    // rankings, so their quintiles stay 0.
                    if (resultStatus != "IGNORED")
                    {
                        dicResult.Add(new QuintileKey(category, classif, name, type, unit, thickness, result), result);
                        // The same key as above, but valued by impact per unit so materials can
                        // also be ranked by intensity.
                        dicResultByVol.Add(new QuintileKey(category, classif, name, type, unit, thickness, result), ImpactPerUnit);
                    }

                    CalculationResult calcResult = new CalculationResult();
                    calcResult.Category = category;
                    calcResult.Class = classif;
                    calcResult.Type = type;
                    calcResult.Unit = unit;
                    calcResult.IFCMaterial = name;
                    calcResult.ResultStatus = resultStatus;
                    calcResult.ResultAbsolute = result;
                    // Impact per unit is reported under the by-volume name whatever the material's
                    // unit is.
                    calcResult.ResultByVolume = ImpactPerUnit;
                    //--User-updatable---
                    calcResult.IdData = matresId;
                    calcResult.DataLabel = matresName;
                    //---Data that is from user-updatable sources
                    calcResult.PercentOfTotal = PercentOfTotal;
                    calcResult.IntensityQuintile = IntensityQuintile;
                    calcResult.AbsoluteShareQuintile = AbsoluteShareQuintile;
                    calcResult.Warning = warning;
                    calcResult.IsValidThickness = isThicknessvalid;
                    calcResult.Thickness = thickness;
                    //---
                    calcResult.UserClassification = userClassification;
                    CalcResults.Add(calcResult);
                }

                //---Percent of total---
                foreach (CalculationResult calculationResult in CalcResults)
                {
                    // Without a total every share stays 0.
                    calculationResult.PercentOfTotal = TotalResult == 0 ? 0 : Math.Round(calculationResult.ResultAbsolute / TotalResult * 100, 1);
                }

                //---Impart per materials---
                dicResult = dicResult.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                int counter = 1;
                // Size of one fifth of the ranked entries, kept fractional; each band limit is
                // rounded below.
                double quintile = dicResult.Count / 5.0;

                foreach (KeyValuePair<QuintileKey, double> item in dicResult)
                {
                    // Finds the result again by class, material name, type, unit and absolute
                    // value; category and thickness are not compared, so the first match wins when
                    // those alone differ.
                    CalculationResult calculationResult = CalcResults.FirstOrDefault(p => p.Class == item.Key.Class && p.IFCMaterial == item.Key.Name
                           && p.Type == item.Key.Type && p.Unit == item.Key.Unit && p.ResultAbsolute == item.Key.Absolute);

                    if (calculationResult != null)
                    {

                        // With 7 ranked entries the fifth is 1.4, giving limits 1, 3, 4 and 6:
                        // rank 1 gets quintile 1, ranks 2 and 3 get 2, rank 4 gets 3, ranks 5 and
                        // 6 get 4 and rank 7 gets 5.
                        if (counter <= Math.Round(quintile))
                            calculationResult.AbsoluteShareQuintile = 1.0;
                        else if (counter > Math.Round(quintile) & counter <= Math.Round((2.0) * quintile))
                            calculationResult.AbsoluteShareQuintile = 2.0;
                        else if (counter > Math.Round((2.0) * quintile) & counter <= Math.Round((3.0) * quintile))
                            calculationResult.AbsoluteShareQuintile = 3.0;
                        else if (counter > Math.Round((3.0) * quintile) & counter <= Math.Round((4.0) * quintile))
                            calculationResult.AbsoluteShareQuintile = 4.0;
                        else
                            calculationResult.AbsoluteShareQuintile = 5.0;
                    }
                    // Advances even when no result matched, so later entries keep their place in
                    // the bands.
                    counter++;
                }

                //---Impart per weight---
                dicResultByVol = dicResultByVol.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                counter = 1;
                // Uses the same band limits as the absolute ranking, recomputed from this
                // dictionary's count.
                quintile = dicResultByVol.Count / 5.0;

                foreach (KeyValuePair<QuintileKey, double> item in dicResultByVol)
                {
                    CalculationResult calculationResult = CalcResults.FirstOrDefault(p => p.Class == item.Key.Class && p.IFCMaterial == item.Key.Name
                           && p.Type == item.Key.Type && p.Unit == item.Key.Unit && p.ResultAbsolute == item.Key.Absolute);

                    if (calculationResult != null)
                    {

                        if (counter <= Math.Round(quintile))
                            calculationResult.IntensityQuintile = 1.0;
                        else if (counter > Math.Round(quintile) & counter <= Math.Round((2.0) * quintile))
                            calculationResult.IntensityQuintile = 2.0;
                        else if (counter > Math.Round((2.0) * quintile) & counter <= Math.Round((3.0) * quintile))
                            calculationResult.IntensityQuintile = 3.0;
                        else if (counter > Math.Round((3.0) * quintile) & counter <= Math.Round((4.0) * quintile))
                            calculationResult.IntensityQuintile = 4.0;
                        else
                            calculationResult.IntensityQuintile = 5.0;
                    }
                    counter++;
                }

                // Returns the same objects, now updated with percent shares and quintiles.
                return CalcResults;
            }
            catch (Exception ex)
            {
                // The caller receives null after the user has been shown the error.
                MessageBox.Show(ex.Message, "UpdateResultFromCache");
                return null;
            }

        }


        /// <summary>
        /// Gets the calculation result.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>List&lt;CalculationResult&gt;.</returns>
        public IEnumerable<CalculationResult> GetCalculationResult(string fileName, string revitversion, string pluginversion, string securitytoken)
        {
            // Sets the token with an empty originating system, unlike StartCalculationRequest.
            Http.getSecurityToken(securitytoken, "");
            // Must produce the same workbook path as the upload did, so the same file name and
            // Revit version have to be passed.
            string excelPath = Environment.ExpandEnvironmentVariables("%Appdata%") + "\\SeltaDex\\LCA" + revitversion + "\\" + fileName + ".xlsx";
            //Fetch filename from path
            fileName = System.IO.Path.GetFileName(excelPath);
            // A null stream is reported to the user and ends in a null return; nothing is cached.
            System.IO.Stream filestream = Http.GetResultsHttpTask(excelPath, fileName, revitversion, pluginversion);
            //Check if file-stream is valid before calling ExcelImport
            if (filestream != null)
            {
                //--Excel import
                ExcelImport xl = new ExcelImport();
                // These parsed results are returned as they are; the cache work below only stores
                // copies of their values.
                IEnumerable<CalculationResult> CalcResults = xl.GetCalculationResults(filestream);

                //--Check if dictionary cache is null, then create
                if (dictApiCache == null)
                {
                    // Guards the first call on an instance that has not read the cache yet.
                    dictApiCache = new Dictionary<CacheKey, Tuple<string, string, double, string, string, string>>();
                }
                //---
                if (apimaterials != null)
                {
                    //--Prevent duplicates from EPDs
                    List<Tuple<string, string, string>> resultItemsList = new List<Tuple<string, string, string>>();
                    //--Store to cache
                    foreach (MaterialInfo material in apimaterials)
                    {
                        // Materials sharing class, resource id and unit are handled once, since
                        // they match the same results.
                        if (resultItemsList.Any(m => m.Item1 == material.Class && m.Item2 == material.ResourceId && m.Item3 == material.Unit))
                        { continue; }
                        resultItemsList.Add(new Tuple<string, string, string>(material.Class, material.ResourceId, material.Unit));

                        // A result belongs to the material when its data id equals the resource id
                        // or its material name matches case-insensitively, and its unit and class
                        // also match case-insensitively.
                        List<CalculationResult> lstmatres = CalcResults.Where(r => (r.IdData.Equals(material.ResourceId) ||
                        r.IFCMaterial.Equals(material.Material, StringComparison.InvariantCultureIgnoreCase))
                        && r.Unit.Equals(material.Unit, StringComparison.InvariantCultureIgnoreCase)
                        && r.Class.Equals(material.Class, StringComparison.InvariantCultureIgnoreCase)).ToList();

                        //besides 'Ignored'-field, there could be multiple results to this material, by either different classification or just multiple in the API cloud, but these results are same for this material family/type/thickness
                        //'Warning' is valid for Classification Ignored
                        foreach (CalculationResult matres in lstmatres)
                        {
                            #region Cache
                            // The key mixes the material's own class and name with the result's
                            // category, type, unit and thickness, which is how
                            // StartCalculationRequest looks entries up again.
                            string category = matres.Category;
                            string classif = material.Class;
                            string name = material.Material;
                            string type = matres.Type;
                            // Upper-cased because the cache lookups compare the unit exactly with
                            // the material's unit, and the quantity switch expects upper-case
                            // names.
                            string unit = matres.Unit.ToUpper();
                            double thickness = matres.Thickness;
                            double impactPerUnit = matres.ResultByVolume;

                            string datalabel = matres.DataLabel;
                            string idData = matres.IdData;
                            string userClassification = matres.UserClassification;
                            string resultStatus = matres.ResultStatus;
                            string warning = matres.Warning;

                            // Ignored results are cached with zero impact so that later runs count
                            // these materials as known.
                            if (resultStatus == "IGNORED")
                            {
                                CacheKey igkey = new CacheKey(category, classif, name, type, unit, thickness);

                                // Checks without category, so an ignored entry is not added when
                                // any category already has this class, name, type, unit and
                                // thickness.
                                bool igkey_exists = dictApiCache.Keys.Any(p => p.Class == classif && p.Name == name && p.Type == type && p.Unit == unit && p.Thickness == thickness);
                                if (!igkey_exists)
                                {
                                    double igImpactPerUnit = 0.0;
                                    // A new GUID serves as the data id because an ignored result
                                    // has no data behind it.
                                    string igIdData = Guid.NewGuid().ToString();
                                    string igDatalabel = "none";

                                    dictApiCache.Add(igkey, new Tuple<string, string, double, string, string, string>(igIdData, igDatalabel, igImpactPerUnit, "", resultStatus, warning));
                                }
                            }
                            else
                            {
                                CacheKey key = new CacheKey(category, classif, name, type, unit, thickness);

                                // Existing entries are never overwritten, so a changed cloud value
                                // only reaches the cache after ResetCache or a fresh cache file.
                                bool key_exists = dictApiCache.Keys.Any(p => p.Category == category & p.Class == classif && p.Name == name && p.Type == type && p.Unit == unit && p.Thickness == thickness);
                                if (!key_exists)
                                {
                                    // A blank data id means the service found no data; the entry
                                    // then gets zero impact, a generated id and the label none.
                                    if (idData.Trim() != "")
                                    {
                                        dictApiCache.Add(key, new Tuple<string, string, double, string, string, string>(idData, datalabel, impactPerUnit, userClassification, resultStatus, warning));
                                    }
                                    else //--not-found
                                    {
                                        double ImpactPerUnit = 0.0;
                                        string IdData = Guid.NewGuid().ToString();
                                        string Datalabel = "none";

                                        dictApiCache.Add(key, new Tuple<string, string, double, string, string, string>(IdData, Datalabel, ImpactPerUnit, "", resultStatus, warning));
                                    }
                                }
                            }
                            #endregion
                        }
                    
                    }
                    // Writes the whole dictionary, old and new entries alike, to disk after every
                    // material has been processed.
                    SerializeCache();
                }

                // Returns every parsed result, including those that matched no remembered
                // material.
                return CalcResults;
            }
            else
            {
                MessageBox.Show("Stream from results was Null");
                return null;
            }


        }

        public String GetLicense()
        {
            // Always returns null.
            return null;
        }

        public void ReleaseLicense()
        {

        }

        /// <summary>
        /// Serializes the cache.
        /// </summary>
        private void SerializeCache()
        {
            // The file is written under %AppData%\SeltaDex\cache.bin, the same file
            // DeserializeCache reads.
            try
            {
                // Subscribed once, however many requests load or save the cache.
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                string appdataPath = Environment.ExpandEnvironmentVariables("%Appdata%") + "\\SeltaDex";
                // Creates the folder if missing so the file stream can open.
                System.IO.Directory.CreateDirectory(appdataPath);
                string cachepath = appdataPath + "\\cache.bin";

                using FileStream output = new FileStream(cachepath, FileMode.OpenOrCreate);
                var bf = new BinaryFormatter();
                // Any exception while writing is caught and ignored, so a failed save leaves only
                // the in-memory cache updated.
                bf.Serialize(output, dictApiCache);

                //--close  
                output.Close();
            }
            catch (Exception)
            {
               
            }
        }


        /// <summary>
        /// Deserializes the cache.
        /// </summary>
        private void DeserializeCache()
        {
            try
            {
                // Registered before reading so that types stored in the file can be bound to
                // assemblies already loaded in the process.
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                string appdataPath = Environment.ExpandEnvironmentVariables("%Appdata%") + "\\SeltaDex";
                System.IO.Directory.CreateDirectory(appdataPath);

                //--Define the cache-path
                string cachepath = appdataPath + "\\cache.bin";

                // Without a file the in-memory dictionary is kept as it is, which may still be
                // null.
                if (File.Exists(cachepath))
                {
                    using var input = new FileStream(cachepath, FileMode.Open);
                    var bf = new BinaryFormatter();
                    // Set before reading, so if Deserialize throws the field is left as an empty
                    // dictionary rather than the previous one.
                    dictApiCache = new Dictionary<CacheKey, Tuple<string, string, double, string, string, string>>();
                    dictApiCache = (Dictionary<CacheKey, Tuple<string, string, double, string, string, string>>)bf.Deserialize(input);

                    //--close  
                    input.Close();
                }
            }
            catch (Exception ex)
            {
                // The message includes the stack trace; callers carry on with whatever
                // dictApiCache holds.
                MessageBox.Show("Error in Deserialize cache: " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Test Get Cache
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Dictionary<CacheKey, Tuple<string, string, double, string, string, string>> TestGetCache(String path)
        {
            // Reads a cache file from any given path, replaces this instance's cache with it and
            // returns it, or returns null when the file is missing.
            if (File.Exists(path))
            {
                var input = new FileStream(path, FileMode.Open);
                var bf = new BinaryFormatter();
                dictApiCache = new Dictionary<CacheKey, Tuple<string, string, double, string, string, string>>();
                dictApiCache = (Dictionary<CacheKey, Tuple<string, string, double, string, string, string>>)bf.Deserialize(input);

                //--close  
                input.Close();
                return dictApiCache;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the in-memory cache and writes an empty dictionary to the given path, so later
        /// requests go to the cloud until it is refilled.
        /// </summary>
        public void ResetCache(String path)
        {
            dictApiCache = new Dictionary<CacheKey, Tuple<string, string, double, string, string, string>>();
            FileStream output = new FileStream(path, FileMode.OpenOrCreate);
            var bf = new BinaryFormatter();
            bf.Serialize(output, dictApiCache);

            //--close  
            output.Close();
        }

        /// <summary>
        /// Review results in Energy & Environment LCA-Calculator On-Line Web
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="materials"></param>
        /// <param name="revitversion"></param>
        /// <param name="pluginversion"></param>
        /// <param name="addPropnames"></param>
        /// <param name="grossArea"></param>
        /// <param name="thicknessUnits"></param>
        /// <param name="securitytoken"></param>
        public String StartCalculationOnWeb(string fileName, List<MaterialInfo> materials, string revitversion, string pluginversion, List<string> addPropnames,
            double grossArea, UnitTypes thicknessUnits, string securitytoken, string originatingsystem)
        {
            //-- Set the security token
            Http.getSecurityToken(securitytoken, originatingsystem);
            // Same export as in StartCalculationRequest, but the workbook is opened for review
            // online instead of being calculated for the caller.
            ExcelExport excelexport = new ExcelExport();
            try
            {
                //Fill import excelsheet
                excelexport.FillSheet(fileName, materials, revitversion, addPropnames, grossArea, thicknessUnits);

               

                string excelPath = Environment.ExpandEnvironmentVariables("%Appdata%") + "\\SeltaDex\\LCA" + revitversion + "\\" + fileName + ".xlsx";
                //Fetch filename from path
                fileName = System.IO.Path.GetFileName(excelPath);

                

                // Returns the string from Http.startHttpTask; any exception while exporting or
                // sending is shown and gives "error" instead.
                String URI = Http.startHttpTask(excelPath, fileName, revitversion, pluginversion);
                
                return URI;
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, "Cloud");
                return "error";
            }
        }

        /// <summary>
        /// Uploads an existing workbook, fetches its results and saves the returned stream as
        /// results.xls in the same folder.
        /// </summary>
        public void TestWriteExcel(string filePath, string revitVersion, string pluginVersion)
        {
            //Fetch filename from path
            string fileName = Path.GetFileName(filePath);

            Http.CallFileUpload(filePath, true, pluginVersion, false);

            //Check if file-stream is valid before calling ExcelImport
            Stream filestream = Http.GetResultsHttpTask(filePath, fileName, revitVersion, pluginVersion);
            if (filestream != null)
            {
                //Set new results file
                filePath = Path.GetDirectoryName(filePath) + "\\results.xls";

                ExcelImport excel = new ExcelImport();
                //--Write the excel
                excel.WriteExcel(filestream, filePath);
            }
        }

        /// <summary>
        /// Uploads the given file, but fetches results for a path under %AppData%\SeltaDex\LCA plus
        /// the Revit version that only shares its file name.
        /// </summary>
        public IEnumerable<CalculationResult> TestGetResults(string filePath, string revitversion, string pluginversion)
        {

            //Fetch filename from path
            string fileName = Path.GetFileName(filePath);

            Http.CallFileUpload(filePath, true, pluginversion, false);

            filePath = Environment.ExpandEnvironmentVariables("%Appdata%") + "\\SeltaDex\\LCA" + revitversion + "\\" + fileName;
            //Fetch filename from path
            fileName = Path.GetFileName(filePath);
            //Check if file-stream is valid before calling ExcelImport
            Stream filestream = Http.GetResultsHttpTask(filePath, fileName, revitversion, pluginversion);
            if (filestream != null)
            {
                ExcelImport excel = new ExcelImport();
                // The parsed results are returned without touching the cache.
                IEnumerable<CalculationResult> CalcResults = excel.GetCalculationResults(filestream);
                return CalcResults;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A failed login clears the stored key and sets the expiry to its minimum value before
        /// returning null, so no earlier key stays in the settings.
        /// </summary>
        public User ApiLogin(string username, string password)
        {
            User u = Http.Login(username, password);
            if(u == null)
            {
                Settings.Default.key = string.Empty;
                Settings.Default.expired = DateTime.MinValue;
                Settings.Default.Save();
                return null;
            }
            // The user object saves itself only when the login succeeded.
            u.Save();
            return u;
        }
        public User ApiLogout()
        {
            // Logs in with empty credentials and discards the result; the settings are then
            // cleared and null is always returned.
            User u = Http.Login(string.Empty, string.Empty);
            Settings.Default.key = string.Empty;
            Settings.Default.expired = DateTime.MinValue;
            Settings.Default.Save();
            return null;
        }

        /// <summary>
        /// Returns the int from Http.GetResourceLibrary, or 0 after showing the error in a message
        /// box.
        /// </summary>
        public int UpdateResourceLibrary(string filePath, string tempPath, String securitytoken)
        {
            //-- Set the security token
            Http.getSecurityToken(securitytoken, "");

            try
            {
                return Http.GetResourceLibrary(filePath, tempPath);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return 0;
            }
        }

        public bool UpdateMaterials(string filePath, String securitytoken)
        {
            //-- Set the security token
            Http.getSecurityToken(securitytoken, "");

            // Exceptions are not caught here and reach the caller.
            return Http.RefreshMaterials(filePath);
        }

        public bool UpdateBenchmarks(string filePath, String securitytoken)
        {
            //-- Set the security token
            Http.getSecurityToken(securitytoken, "");

            // Same pattern as UpdateMaterials: set the token, then return the Http result as it
            // is.
            return Http.RefreshBenchmarks(filePath);
        }

        public bool UpdateBenchmarks2(string filePath, String securitytoken)
        {
            //-- Set the security token
            Http.getSecurityToken(securitytoken, "");

            // Only the Http method differs from UpdateBenchmarks.
            return Http.RefreshBenchmarks2(filePath);
        }

        public string TestLcaProfile(string matid, string pluginversion)
        {
            // Sets no security token before the call, unlike the update methods.
            return Http.GetMaterialLink(matid, pluginversion);
        }

        /// <summary>
        /// Same flow as TestWriteExcel, but the downloaded results are saved as resultsall.xls.
        /// </summary>
        public void TestWriteAll(string filePath, string revitVersion, string pluginVersion)
        {
            //Fetch filename from path
            string fileName = Path.GetFileName(filePath);

            Http.CallFileUpload(filePath, true, pluginVersion, false);

            Stream filestream = Http.GetResultsHttpTask(filePath, fileName, revitVersion, pluginVersion);
            if (filestream != null)
            {
                //Set new results file
                filePath = Path.GetDirectoryName(filePath) + "\\resultsall.xls";

                ExcelImport excel = new ExcelImport();
                //--Write the excel
                excel.WriteExcel(filestream, filePath);
            }
        }



        /// <summary>
        /// Handles the AssemblyResolve event of the CurrentDomain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="ResolveEventArgs"/> instance containing the event data.</param>
        /// <returns>System.Reflection.Assembly.</returns>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Stays null when nothing matches, which lets the runtime report the load failure as
            // usual.
            Assembly MyAssembly = null;
            // Keeps only the simple name before the first comma, so version, culture and public
            // key token are ignored.
            String requestedName = args.Name.Split(',')[0];

            //---Find
            Assembly[] currentAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Searches only assemblies already loaded in this domain; nothing is loaded from disk.
            foreach (Assembly item in currentAssemblies)
            {
                String loadedName = item.FullName.Split(',')[0];
                if (requestedName == loadedName)
                {
                    MyAssembly = item;
                    break;
                }
            }

            // Returns the first loaded assembly with the same simple name, whatever its version.
            return MyAssembly;
        }
    }
}
