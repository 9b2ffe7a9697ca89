/*
 * Sends the material quantities of a list of constructions to the LCA server and writes the
 * returned per-material results back onto each construction. GetCO2Results checks the login and
 * converts every construction to SI. It then flattens the elements into grouped MaterialInfo
 * records through GetMaterials, which normalizes each quantity with AssignQuantityForCache. After
 * the calculation request it hands the results to GetResults, which adds them up per construction
 * and ranks construction groups into quintiles. All server access goes through the static Server
 * state: login, security token, ServerError and API. Failures become lines in the message list and
 * a return value of 0, so callers must check the list to tell an error from a real zero total.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SeltaDex.LCA;
using SeltaDex.Utilities;

namespace SeltaDex.HelperLibraries
{
    public static class Component_RunLCA 
    {
        /// <summary>
        /// Returns the total of all constructions' absolute results and fills each construction's
        /// result fields in place. Any message added to msg_list means the returned 0 is not a
        /// result, even when GetResults has already written values onto the constructions.
        /// </summary>
        public static double GetCO2Results(ref List<Construction> components,  ref List<string> msg_list)
        {
            // On a failed login, CheckLogin leaves its message in token, which is why that text is
            // reported as the error.
            string token;
            // if there's no previous login return
            if (!Server.CheckLogin(out token))
            {
                msg_list.Add(token);
                return 0;
            }

            //All results
            IEnumerable<Seltator.CalculationResult> results = null;
            // format the input components
            try
            {
                // ensure Units in Standard International
                foreach (Construction component in components)
                { component.ToSI(); }


                // id of this item
                string id = "SeltaDex_Grasshopper";

                // Grouping is on here, so elements that share class, resource, unit, thickness and
                // comment reach the server as one summed record.
                List<Seltator.MaterialInfo> materials = components.GetMaterials(true);

                // ServerError is checked after the materials are built and before any request is
                // sent.
                if (Server.ServerError != "") {
                    msg_list.Add(Server.ServerError);
                    return 0;
                }

                bool useCache = false;

                // The same id is used below to fetch the result again, so both calls refer to one
                // calculation.
                results = Server.API.StartCalculationRequest(id, materials,
                                                                    "Grasshopper", // source info
                                                                    "1.1",
                                                                    new List<string>(),
                                                                    0, // res baseline is not used, only set
                                                                    Seltator.UnitTypes.International, // tell the API to expect international standard and convert us and uk / imp
                                                                    Server.SecurityToken,
                                                                    Server.OriginartingSystem,
                                                                    useCache);

                // results didnt materialize, wait for the gateway timeout (in case of very large project)
                if (results == null)
                {
                    // A null from the start call gets a single second attempt through
                    // GetCalculationResult; a second null ends the run with a message.
                    results = Server.API.GetCalculationResult(id, "Grasshopper", "1.1", Server.SecurityToken);
                    if (results == null)
                    {
                        msg_list.Add("No results retrieved from the server");
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
               
                // Exceptions from ToSI, material building or either server call end here with
                // their message and a 0 total.
                msg_list.Add(e.Message);
                return 0;
            }

            List<string> results_errors = new List<string>();
                
            // GetResults records missing matches, failed mappings and unsuccessful statuses in
            // results_errors instead of throwing.
            double results_GWPTotal = GetResults(results,ref components, ref results_errors);
                            
                
            if (results_errors.Count > 0)
            {
                // Any single per-material error discards the whole total. The constructions keep
                // whatever partial results GetResults already assigned.
                msg_list.AddRange(results_errors);
                return 0;
            }
                                

            return results_GWPTotal;
        }

        /// <summary>
        /// Starts the calculation on the web service rather than waiting for results here.
        /// gross_area is not read, and this call returns 0 in every case.
        /// </summary>
        public static double GetCO2ResultsFromWeb(ref List<Construction> components,double gross_area,  ref List<string> msg_list)
        {

            // id of this item
            string id = "SeltaDex_Grasshopper";

            // Ungrouped: one MaterialInfo per element, each with its own normalized quantity.
            // Unlike GetCO2Results, the constructions are not converted with ToSI first.
            List<Seltator.MaterialInfo> materials = components.GetMaterials(false);

            if (Server.ServerError != "")
            {
                msg_list.Add(Server.ServerError);
                return 0;
            }

            string projectURI = Server.API.StartCalculationOnWeb(id, materials, 
                                                                    "Grasshopper", // source info
                                                                    "1.1",
                                                                    new List<string>(),
                                                                    0, // res baseline is not used, only set
                                                                    Seltator.UnitTypes.International, // tell the API to expect international standard and convert us and uk / imp
                                                                    Server.SecurityToken,
                                                                    Server.OriginartingSystem);

            return 0;

        }

        /// <summary>
        /// Builds the request records. Each MaterialInfo carries the element index and construction
        /// index of the first element it was created from.
        /// </summary>
        static List<Seltator.MaterialInfo> GetMaterials(this List<Construction> components, bool group = false)
        {
            
            
            List<Seltator.MaterialInfo> result = new List<Seltator.MaterialInfo>();

            // if grouping enabled grouping components by asset types
            // and send grouped data to API for further calculations committing as few calculations to LCA core as possible
            // if grouping disabled all assets are sent to further calculations
            Dictionary<string, Seltator.MaterialInfo> group_assets = new Dictionary<string, Seltator.MaterialInfo>();
            for (int ci = 0; ci < components.Count; ci++)
            {
                for (int i = 0; i < components[ci].Elements.Count; i++)
                {
                    // Example key: class "Wall", resource id "R1", unit "m2", thickness 200,
                    // comment "" gives "Wall_R1_m2_200_".
                    string groupKey = components[ci].Class + "_" + components[ci].Elements[i].Resource.Id + "_" + components[ci].Elements[i].Units + "_" + components[ci].Elements[i].Thickness.ToString() + "_" + components[ci].Comment;
                    // A new record is made for every element when not grouping, or for the first
                    // element with a given key when grouping.
                    if (group==false ||  group_assets.ContainsKey(groupKey) == false)
                    {
                        Seltator.MaterialInfo material = new Seltator.MaterialInfo(i, ci);
                        material.Material = components[ci].Elements[i].Resource.FullName;
                        material.ResourceId = components[ci].Elements[i].Resource.Id;
                        material.Quantity = components[ci].Elements[i].Quantity;
                        material.Unit = components[ci].Elements[i].Units;
                        if (components[ci].UnitTypes == Seltator.UnitTypes.International)
                        {
                            material.Thickness = components[ci].Elements[i].Thickness;
                        }
                        else if (components[ci].UnitTypes == Seltator.UnitTypes.US_Imperial)
                        {
                            // For US imperial constructions the thickness is treated as inches. It
                            // is kept in ThicknessIn and converted to whole millimetres: 0.5 in →
                            // 12.7 mm → 13. Constructions of any other unit type leave Thickness
                            // unset.
                            material.ThicknessIn = components[ci].Elements[i].Thickness;
                            material.Thickness = Math.Round(components[ci].Elements[i].Thickness*25.4);
                        }
                        material.Class = components[ci].Class;
                        material.Category = components[ci].Class;
                        material.Type = components[ci].Elements[i].Resource.Type;

                        material.Comment = components[ci].Comment;

                        //if grouping enabled grouping components by asset types
                        //and send grouped data to API for further calculations committing as few calculations to LCA core as possible
                        // else all assets are sent to further calculations
                        if (group)
                        {
                            // Grouped records are normalized only after all quantities are summed,
                            // so Volume, Area and similar fields hold the group total.
                            group_assets.Add(groupKey, material);
                        }
                        else
                        {
                            AssignQuantityForCache(material);
                            result.Add(material);
                        }
                    }
                    else if (group)
                    {
                        // Adds to the raw Quantity of the first record with this key. Its unit is
                        // still the element's, since normalization has not run yet.
                        group_assets[groupKey].Quantity += components[ci].Elements[i].Quantity;
                    }
                    
                }
            }

            if (group)
            {
                // assign normalized quantities to all group assets
                foreach (Seltator.MaterialInfo material in group_assets.Values)
                {
                    // Example: two elements of 1.5 and 2 "ton" under one key sum to 3.5 here, then
                    // become 3500 KG.
                    AssignQuantityForCache(material);
                }

                result = group_assets.Values.ToList();
            }

            return result;
        }//end-GetMaterial

        /// <summary>
        /// Copies Quantity into the field that matches its unit and rewrites the unit in upper
        /// case. Units outside the listed cases stay lower case, and no measure field is set for
        /// them.
        /// </summary>
        static void AssignQuantityForCache(this Seltator.MaterialInfo material)
        {
            // assign normalized quantity to materials
            material.Unit = material.Unit.ToLower();
            switch (material.Unit)
            {
                case "m3":
                    material.Volume = material.Quantity;
                    material.Unit = "M3";
                    break;
                case "m2":
                    material.Area = material.Quantity;
                    material.Unit = "M2";
                    break;
                case "m":
                    material.Length = material.Quantity;
                    material.Unit = "M";
                    break;
                case "unit":
                    // The cast truncates, so 3.7 units are sent as 3 pieces.
                    material.Pcs = (int)material.Quantity;
                    material.Unit = "UNIT";
                    break;
                case "kg":
                    material.Mass = material.Quantity;
                    material.Unit = "KG";
                    break;
                case "ton":
                    // Tons are sent as kilograms: 2.5 ton becomes Quantity 2500 and Mass 2500
                    // under unit KG.
                    material.Quantity *= 1000;
                    material.Mass = material.Quantity;
                    material.Unit = "KG";
                    break;
          
            }
        }

        /// <summary>
        /// Matches results to elements, accumulates each construction's absolute and per-quantity
        /// result, and sets percentage shares and quintile ranks. It returns the sum of absolute
        /// results.
        /// </summary>
        static double GetResults(IEnumerable<Seltator.CalculationResult> results, ref List<Construction>  components, ref List<string> msg)
        {
                // assign the results of each material to its component
                for (int ci = 0; ci < components.Count; ci++)
                {
                    Construction component = components[ci];
                    // Index records the construction's position in the list.
                    component.Index = ci;
                    component.ClearResults();
                    bool success = true;

                    for (int i = 0; i < component.Elements.Count; i++)
                    {
                        Material element = component.Elements[i];
                        // The first lookup matches on resource id and class; the name-based lookup
                        // below is used only when this one finds nothing.
                        List<Seltator.CalculationResult> matches = results.Where(x => x.IdData == element.Resource.Id && x.Class == component.Class && x.SameThickness(element)).ToList();
                        if (matches.Count == 0)
                        {
                            matches = results.Where(x => x.IFCMaterial == element.Resource.FullName && x.Class == component.Class && x.SameThickness(element)).ToList();
                        }

                        if (matches.Count == 0)
                        {
                            msg.Add("No results retrieved for the following material: " + element.Resource.FullName);
                            // An unmatched element adds nothing to the construction, and its
                            // status is not marked as failed. The message alone is enough for
                            // GetCO2Results to return 0.
                            continue;
                        }

                        Seltator.CalculationResult result = matches[0];
                        // An unmappable material is reported, but its result values are still
                        // added below.
                        if (result.DataLabel == "" || result.DataLabel == "none")
                        {
                            msg.Add("Material mapping not possible: " + element.Resource.FullName);
                            success = false;
                        }

                        double resultByVolume = result.ResultByVolume;
                        // Element quantities in tons stay in tons here. Example: 0.2 per kg × 1000
                        // × 3 ton = 600 added to ResultAbsolute.
                        if (element.Units == "ton")
                        {
                            resultByVolume *= 1000; // results are per kg
                        }

                        component.ResultAbsolute += resultByVolume * element.Quantity;
                        // ResultByVolume is the absolute contribution divided by the
                        // construction's ComponentQuantity.
                        component.ResultByVolume += resultByVolume * element.Quantity / component.ComponentQuantity;

                        // Status and Warnings hold the values of the last unsuccessful element.
                        if (result.ResultStatus != "SUCCESS")
                        {
                            component.Status = result.ResultStatus;
                            component.Warnings = result.Warning;
                            msg.Add("Calculation of " + element.Resource.FullName + " was not successful");
                            success = false;
                        }
                    }

                    // SUCCESS is set only when no element had a failed mapping or a non-SUCCESS
                    // status.
                    if (success)
                    {
                        component.Status = "SUCCESS";
                    }
                }

                // need to know the summ first
                double ResultAbsoluteSum = components.Sum(x => x.ResultAbsolute);

                // group results
                Dictionary<string, double> groupedAbsoluteResults = new Dictionary<string, double>();
                Dictionary<string, double> groupedRelativeResults = new Dictionary<string, double>();
                Dictionary<string, int> countElements = new Dictionary<string, int>();

                for (int i = 0; i < components.Count; i++)
                {
                    // Example: 30 out of a total of 120 gives 25.0 percent.
                    components[i].ResultShare = ResultAbsoluteSum == 0 ? 0 : Math.Round((components[i].ResultAbsolute / ResultAbsoluteSum) * 100, 1); // round to 1 decimal, none without a total

                // Constructions are grouped by the name and unit of their first element plus their
                // class.
                string key = components[i].Elements[0].Resource.FullName + components[i].Elements[0].Units + components[i].Class;
                    if (!groupedAbsoluteResults.ContainsKey(key))
                    {
                        groupedAbsoluteResults.Add(key, 0);
                        groupedRelativeResults.Add(key, 0);
                        countElements.Add(key, 0);
                    }

                    groupedAbsoluteResults[key] += components[i].ResultAbsolute;
                    groupedRelativeResults[key] += components[i].ResultByVolume;
                    countElements[key] += 1;
                }

                 foreach (string key in groupedAbsoluteResults.Keys.ToList())
                {
                     // Turns each group's summed per-quantity result into the mean over its
                     // constructions.
                     groupedRelativeResults[key] /= countElements[key] ;

                }

            // Sort by absolute and by relative result
            Dictionary<string, double> absoluteQuintile = new Dictionary<string, double>();
            Dictionary<string, double> relativeQuintile = new Dictionary<string, double>();


            List<string> sortedGroupedResultsAbsolute = groupedAbsoluteResults.Keys.OrderByDescending(x=>groupedAbsoluteResults[x]).ToList();
            // Both lists hold the same keys but in different orders, so each ranking below is
            // applied by its own position.
            List<string> sortedGroupedResultsRelative = groupedAbsoluteResults.Keys.OrderByDescending(x => groupedRelativeResults[x]).ToList();

            int rank = 1;
            // Boundaries are rounded multiples of groups/5, using Math.Round's round-half-to-even.
            // With 7 groups the size is 1.4 and the bounds are 1, 3, 4 and 6, so ranks 1, 2–3, 4,
            // 5–6 and 7 get quintiles 1 to 5.
            double quintileSize = sortedGroupedResultsAbsolute.Count / 5.0;
            for (int i=0; i <sortedGroupedResultsAbsolute.Count; i++)
            {
                absoluteQuintile.Add(sortedGroupedResultsAbsolute[i],0.0);
                relativeQuintile.Add(sortedGroupedResultsRelative[i], 0.0);
                // With few groups the low quintiles can stay empty. For 2 groups the bounds are 0,
                // 1, 1 and 2, so the groups get quintiles 2 and 4; a single group gets 3.
                if (rank <= Math.Round(quintileSize))
                {
                    absoluteQuintile[sortedGroupedResultsAbsolute[i]] = 1;
                    relativeQuintile[sortedGroupedResultsRelative[i]] = 1;
                }
                else if (rank > Math.Round(quintileSize) & rank <= Math.Round(2 * quintileSize))
                {
                    absoluteQuintile[sortedGroupedResultsAbsolute[i]] = 2;
                    relativeQuintile[sortedGroupedResultsRelative[i]] = 2;
                }
                else if (rank > Math.Round(2 * quintileSize) & rank <= Math.Round(3 * quintileSize))
                {
                    absoluteQuintile[sortedGroupedResultsAbsolute[i]] = 3;
                    relativeQuintile[sortedGroupedResultsRelative[i]] = 3;
                }
                else if (rank > Math.Round(3 * quintileSize) & rank <= Math.Round(4 * quintileSize))
                {
                    absoluteQuintile[sortedGroupedResultsAbsolute[i]] = 4;
                    relativeQuintile[sortedGroupedResultsRelative[i]] = 4;
                }
                else
                {
                    absoluteQuintile[sortedGroupedResultsAbsolute[i]] = 5;
                    relativeQuintile[sortedGroupedResultsRelative[i]] = 5;
                }
                           
                rank++;
            }

            
            for (int i = 0; i < components.Count; i++)
            {
                string key = components[i].Elements[0].Resource.FullName + components[i].Elements[0].Units + components[i].Class;
                // Uses the same key as the grouping above, so every construction finds its group's
                // quintiles; quintile 1 marks the highest results.
                components[i].AbsoluteShareQuintile = absoluteQuintile[key];
                components[i].IntensityQuintile = relativeQuintile[key];

            }
            
                // This is the sum taken before grouping, the same total used for the shares.
                return ResultAbsoluteSum;
        }

        static bool SameThickness(this Seltator.CalculationResult result,Material material)
        {
            double tolerance = 0.01; //1%
            if (!(result.Unit == "m2" && result.Unit == "sq ft"))
            {
                return true;
            }
            if ((result.Unit == "m2" && material.Units == "m2") ||(result.Unit == "sq ft" && material.Units == "sq ft"))
                {
                    if (Math.Abs(result.Thickness - material.Thickness)/result.Thickness < tolerance)
                    {
                        return true; //tolerance
                    }
                }
                if (result.Unit == "m2" && material.Units == "sq ft")
                {
                    if (Math.Abs(result.Thickness - material.Thickness*25.4)/result.Thickness < tolerance)
                    {
                        return true; //tolerance
                    }
                }

            
            return false;
        }

       

    }//end-class
}//end-namespace
