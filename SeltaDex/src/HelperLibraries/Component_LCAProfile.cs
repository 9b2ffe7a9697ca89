using SeltaDex.LCA;
using SeltaDex.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace SeltaDex.HelperLibraries
{
    /// <summary>
    /// Static utility class providing filtering and searching of the 
    /// LCA profiles held in the resource collection.
    /// </summary>
    public static class Component_LCAProfile
    {
        /// <summary>
        /// Filters resources based on multiple criteria including domain, 
        /// country, subtype, type, EPD program, and search string.
        /// </summary>
        /// <param name="domain">Product domain or category to filter by.</param>
        /// <param name="country">Country/region code to filter by.</param>
        /// <param name="subtype">Subtype category to filter by.</param>
        /// <param name="type">Primary type to filter by.</param>
        /// <param name="epdProgram">EPD program/body to filter by.</param>
        /// <param name="searchstring">Free-text search string to match 
        /// against resource search strings and full names.</param>
        /// <param name="just_assemblies">If true, returns only assemblies 
        /// (multipart composite resources).</param>
        /// <returns>A list of filtered <see cref="LCAProfile"/> objects that 
        /// match all specified criteria.</returns>
        /// <remarks>
        /// This method applies filters in sequence, with each filter acting 
        /// as a logical AND condition. The "ALL" value disables filtering for 
        /// that parameter.
        /// </remarks>
        public static List<LCAProfile> FilterResources(string domain, 
            string country, string subtype, string type, string epdProgram, 
            string searchstring, bool just_assemblies)
        {
            // Results keep the order of ResourceCollection.Resources. If nothing matches, an empty
            // list is returned, never null.
            List<LCAProfile> results = new();

            foreach (LCAProfile resource in ResourceCollection.Resources)
            {
                // The "ALL" sentinel is compared exactly and case-sensitively. A resource whose
                // Data is null is kept, not dropped, whatever domain is asked for.
                if (domain != "ALL" && resource.Data != null && 
                    !resource.Data.Contains(domain)) continue;

                // Programme, subtype and type use exact, case-sensitive string equality, unlike
                // the Contains checks used for domain and country.
                if (epdProgram != "ALL" && 
                    resource.EPD_Program != epdProgram) continue;

                // As with domain, a resource with null Areas passes any country filter.
                if (country != "ALL" && resource.Areas != null && 
                    !resource.Areas.Contains(country)) continue;

                if (subtype != "ALL" && 
                    resource.SubType != subtype) continue;

                if (type != "ALL" && resource.Type != type) continue;

                // IsMultiPart is text, so only the exact value "False" excludes a resource.
                // "false", "" or null all count as assemblies here.
                if (just_assemblies && resource.IsMultiPart == "False") continue;

                // Only the empty string skips the text search. Whitespace is still searched, and a
                // null searchstring throws at ToLower.
                if (searchstring != "")
                {
                    string lower_text_fragment = searchstring.ToLower();
                    // Only the query and FullName are lowered; SearchString is matched as stored.
                    // Query "Concrete" becomes "concrete", which matches FullName "Ready-Mix
                    // CONCRETE" but not a SearchString holding "Concrete slab".
                    if (!resource.SearchString.Contains(lower_text_fragment) 
                        && !resource.FullName.ToLower().Contains(
                            lower_text_fragment)) continue;
                }

                results.Add(resource);
            }

            return results;
        }

        /// <summary>
        /// Filters resources without the just_assemblies criterion.
        /// </summary>
        /// <param name="domain">Product domain or category to filter by.</param>
        /// <param name="country">Country/region code to filter by.</param>
        /// <param name="subtype">Subtype category to filter by.</param>
        /// <param name="type">Primary type to filter by.</param>
        /// <param name="epdProgram">EPD program/body to filter by.</param>
        /// <param name="searchstring">Free-text search string to match 
        /// against resource search strings and full names.</param>
        /// <returns>A list of filtered <see cref="LCAProfile"/> objects.</returns>
        public static List<LCAProfile> FilterResources(string domain, 
            string country, string subtype, string type, string epdProgram, 
            string searchstring)
        {
            // Same rules and result order as the overload above, without the assembly filter.
            List<LCAProfile> results = new();

            foreach (LCAProfile resource in ResourceCollection.Resources)
            {
                if (domain != "ALL" && resource.Data != null 
                    && !resource.Data.Contains(domain)) continue;

                if (epdProgram != "ALL" && 
                    resource.EPD_Program != epdProgram) continue;

                if (country != "ALL" && resource.Areas != null && 
                    !resource.Areas.Contains(country)) continue;

                if (subtype != "ALL" && 
                    resource.SubType != subtype) continue;

                if (type != "ALL" && resource.Type != type) continue;

                if (searchstring != "")
                {
                    string lower_text_fragment = searchstring.ToLower();

                    if (!resource.SearchString.Contains(lower_text_fragment) 
                        && !resource.FullName.ToLower().Contains(
                            lower_text_fragment)) continue;
                }

                results.Add(resource);
            }

            return results;
        }

        /// <summary>
        /// Filters resources by category without text search.
        /// </summary>
        /// <param name="domain">Product domain or category to filter by.</param>
        /// <param name="country">Country/region code to filter by.</param>
        /// <param name="subtype">Subtype category to filter by.</param>
        /// <param name="type">Primary type to filter by.</param>
        /// <param name="epdProgram">EPD program/body to filter by.</param>
        /// <returns>A list of filtered <see cref="LCAProfile"/> objects.</returns>
        public static List<LCAProfile> FilterResources(string domain, 
            string country, string subtype, string type, string epdProgram)
        {
            // Same category rules as above. With no text search, every category match is returned.
            List<LCAProfile> results = new();

            foreach (LCAProfile resource in ResourceCollection.Resources)
            {
                if (domain != "ALL" && resource.Data != null && 
                    !resource.Data.Contains(domain)) continue;

                if (epdProgram != "ALL" && 
                    resource.EPD_Program != epdProgram) continue;

                if (country != "ALL" && resource.Areas != null && 
                    !resource.Areas.Contains(country)) continue;

                if (subtype != "ALL" && 
                    resource.SubType != subtype) continue;

                if (type != "ALL" && resource.Type != type) continue;

                results.Add(resource);
            }

            return results;
        }

        /// <summary>
        /// Performs case-insensitive text search across resource search 
        /// strings and full names. Replaces the provided list with one 
        /// containing only matching results.
        /// </summary>
        /// <param name="resources">Reference to the list of resources to 
        /// search through. This list will be replaced with filtered results.</param>
        /// <param name="search_string">Text string to search for. 
        /// Matching is case-insensitive and checks both resource search 
        /// strings and full names.</param>
        public static void SearchResources(ref List<LCAProfile> resources, 
            string search_string)
        {
            // An empty search_string keeps every resource, since Contains("") is true. A null list
            // or null string throws.
            string lower_text_fragment = search_string.ToLower();

            // The caller's variable is rebound to a new list, and the list passed in is left
            // unchanged.
            resources = resources.Where(x => x.SearchString.Contains(
                lower_text_fragment) || x.FullName.ToLower().Contains(
                lower_text_fragment)).ToList();
        }
    }
}
