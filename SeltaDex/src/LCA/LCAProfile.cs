/*
 * Holds one resource record read from the server's JSON by Json.NET, with each property bound to
 * the JSON key named in its JsonProperty attribute. Material keeps one as its Resource and copies
 * it through the copy constructor. ToString gives the short text that GH_SeltaDex shows when it
 * wraps a profile.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace SeltaDex.LCA
{
    /// LCA Profiles stand for any resource given by the SeltaDex Server
    /// It contains the information stored in the SeltaDex API, mainly:
    /// Unique ID of the resource (Id)
    /// The type of resource: Typical or EPD (Type)
    /// data properties (Data)
    /// Name of the resource (FullName)
    /// Keywords to search (SearchString)
    /// Subtype, printed as Type on the component (SubType)
    /// Combined units (CombinedUnits)
    /// Country, if applicable
    /// Area, if applicable
    [Serializable]
    public class LCAProfile: ISeltaDex
    {
        /// <summary>
        /// Left empty so Json.NET can create the object and then fill it property by property;
        /// every field starts as null.
        /// </summary>
        public LCAProfile()
        {
            
        }
        /// <summary>
        /// Copies field by field; the list properties are reference assignments, so the copy and
        /// the source share the same Data, CombinedUnits, Areas, AllowedUnits and EnabledPurposes
        /// lists. A null other throws NullReferenceException.
        /// </summary>
        public LCAProfile(LCAProfile other)
        {
            this.Id = other.Id;
            this.EPD_Program = other.EPD_Program;
            this.Type = other.Type;
            this.Data = other.Data;
            this.FullName = other.FullName;
            this.SearchString = other.SearchString;
            this.SubType = other.SubType;
            this.CombinedUnits = other.CombinedUnits;
            this.Country = other.Country;
            this.Area = other.Area;
            this.Areas = other.Areas;
            this.AllowedUnits = other.AllowedUnits;
            this.IsMultiPart = other.IsMultiPart;
            this.FixedThickness_MM = other.FixedThickness_MM;
            this.DefaultThickness_MM = other.DefaultThickness_MM;
            this.EnabledPurposes = other.EnabledPurposes;
        }
        /// <summary>
        /// The server's _id is kept as text, unlike the Guid Id of a Construction.
        /// </summary>
        [JsonProperty(PropertyName = "_id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "epdProgram")]
        public string EPD_Program { get; set; }

        [JsonProperty(PropertyName = "environmentDataSourceType")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "dataProperties")]
        public List<string> Data { get; set; }


        [JsonProperty(PropertyName = "staticFullName")]
        public string FullName { get; set; }

        [JsonProperty(PropertyName = "searchString")]
        public string SearchString { get; set; }

        [JsonProperty(PropertyName = "resourceSubType")]
        public string SubType { get; set; }

        [JsonProperty(PropertyName = "combinedUnits")]
        public List<string> CombinedUnits { get; set; }

        [JsonProperty(PropertyName = "isoCountryCode")]
        public string Country { get; set; }
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }
        [JsonProperty(PropertyName = "areas")]
        public List<string> Areas { get; set; }
        [JsonProperty(PropertyName = "allowedUnits")]
        public List<string> AllowedUnits { get; set; }
        /// <summary>
        /// These flags and thicknesses are held as strings; nothing here parses them into numbers
        /// or booleans.
        /// </summary>
        [JsonProperty(PropertyName = "isMultiPart")]
        public string IsMultiPart { get; set; }
        [JsonProperty(PropertyName = "fixedThickness_mm")]
        public string FixedThickness_MM { get; set; }
        [JsonProperty(PropertyName = "defaultThickness_mm")]
        public string DefaultThickness_MM { get; set; }
        [JsonProperty(PropertyName = "enabledPurposes")]
        public List<string> EnabledPurposes { get; set; }

        public override string ToString()
        {
            string allowedUnits = "";
            // A null AllowedUnits is read as an empty list. Every unit, the last included, is
            // followed by a comma and a space, so ["kg", "m3"] prints as "kg, m3, ".
            foreach(string unit in this.AllowedUnits ?? new List<string>())
            {
                allowedUnits += unit + ", ";
            }
            return "LCA Profile " + "\nName: " + this.FullName
                + "\nAllowedUnits: "  + allowedUnits
                + "\nEPD Program: " + this.EPD_Program;
        }

    }
}
