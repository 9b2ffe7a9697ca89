/*
 * Loads the SeltaDex material database once per process into static lookups and lists, and
 * refreshes its file from the server when it gets old. On first access the static constructor
 * copies the bundled resource_dump.json into the user's AppData folder if none is there, parses it
 * into the dictionaries and Resources, and fills Classes. Any failure is kept in CollectionError
 * instead of being thrown, so collections not yet filled stay null. UpdateMaterials relies on
 * Server for the logged-in user, the API and the token.
 */
using Seltator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SeltaDex.GUI;
using SeltaDex.LCA;
using SeltaDex.UIWidgets;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SeltaDex.Utilities
{
    /// <summary>
    /// All static methods & properties regarding the loading the Material list and Country List.
    /// </summary>
    public static class ResourceCollection
    {
        public static string ResourceFile = "";
        public static string ResourceDir = "";
        public static Dictionary<string, string> Types;
        public static Dictionary<string, string> SubTypes;
        public static Dictionary<string, string> Countries;
        public static Dictionary<string, string> Domains;
        public static Dictionary<string, string> DataSource;
        public static List<LCAProfile> Resources;
        public static List<string> Classes;
        public static string CollectionError = "";
        /// <summary>
        /// Age in days after which UpdateMaterials fetches a new database file.
        /// </summary>
        public static int DatabaseUpdatePeriod = 14;

        static ResourceCollection()
        {
            LoadingForm form = new LoadingForm("Loading SeltaDex Database...");
            try
            {
                // GetResources reads the path that GetResourceFile sets, so the order matters; the
                // form is closed on both the success and the error path so it does not stay open
                // after a failure.
                form.Show();
                GetResourceFile();
                GetResources();
                GenerateClasses();
                form.Close();
            }
            catch (Exception ex)
            {
                CollectionError = ex.Message;
                form.Close();
            }
        }

        public static void GetResources()
        {
            using (FileStream fs = File.Open(ResourceFile, FileMode.Open))
            using (StreamReader sr = new StreamReader(fs))
            using (JsonReader reader = new JsonTextReader(sr))
            {

                JsonSerializer serializer = new JsonSerializer();

                // The top-level object is read as a generic dictionary; each section is turned
                // back into JSON text with ToString and deserialized again as string pairs. A
                // missing key throws KeyNotFoundException, which the static constructor records in
                // CollectionError.
                Dictionary<string, object> resource_dump = serializer.Deserialize<Dictionary<string, object>>(reader);
                Types = JsonConvert.DeserializeObject<Dictionary<string, string>>(resource_dump["environmentDataSourceTypes"].ToString());
                SubTypes = JsonConvert.DeserializeObject<Dictionary<string, string>>(resource_dump["resourceSubTypes"].ToString());
                Countries = JsonConvert.DeserializeObject<Dictionary<string, string>>(resource_dump["countries"].ToString());
                Domains = JsonConvert.DeserializeObject<Dictionary<string, string>>(resource_dump["exportedDataDomains"].ToString());
                DataSource = JsonConvert.DeserializeObject<Dictionary<string, string>>(resource_dump["epdPrograms"].ToString());

                // Json.NET stores nested arrays as JArray when the target value type is object,
                // which is why the "resources" entry can be converted with ToObject here.
                var resourcesArray = resource_dump["resources"] as JArray;
                Resources = resourcesArray.ToObject<List<LCAProfile>>();
            }

            // Ensures a "private" type entry exists even when the file lacks one.
            if (!Types.ContainsKey("private"))
            {
                Types.Add("private", "private");
            }
        }

        public static void GetResourceFile()
        {

            // %Appdata% expands to the user's roaming application data folder; the database lives
            // in its SeltaDex subfolder.
            ResourceDir = Environment.ExpandEnvironmentVariables(@"%Appdata%") + @"\SeltaDex";
            ResourceFile = ResourceDir + @"\resource_dump.json";

            if (!File.Exists(ResourceFile))
            {
                if (!File.Exists(ResourceFile))
                {
                    var msg_ = new LoadingForm("Installing SeltaDex Database...");
                    msg_.Show();
                    try
                    {
                        Directory.CreateDirectory(ResourceDir);
                        // Grasshopper's component server locates the plugin assembly registered
                        // under the SeltaDexInfo id, and the resource_dump.json next to that
                        // assembly is copied in.
                        Guid InfoID = new SeltaDexInfo().Id;
                        Grasshopper.Kernel.GH_AssemblyInfo assemblyInfo = Grasshopper.Instances.ComponentServer.FindAssembly(InfoID);
                        String assemblyPath = assemblyInfo.Location;
                        String assemblyDirectory = System.IO.Path.GetDirectoryName(assemblyPath);

                        System.IO.File.Copy(assemblyDirectory + @"\resource_dump.json", ResourceFile);
                    }
                    finally
                    {
                        // The install message closes in finally, while any exception still reaches
                        // the caller.
                        msg_.Close();
                    }
                }


            }
        }

        

        public static void GenerateClasses()
        {
            // The order of this fixed list is the order of the class dropdown; each call replaces
            // Classes with a new list.
            var classes = new List<string>
            {
               "OTHER",
"FOUNDATION",
"EXTERNAL WALL",
"SLAB",
"COLUMN",
"INTERNAL WALL",
"ROOF",
"STAIRS",
"DOOR",
"WINDOW",
"COVERING",
"FINISH",
"SITE",
"EARTH_CUT",
"EARTH_REUSE",
"EARTH_FILL",
"GEOTECHNICAL",
"CONSTRUCTION",
"INFRA_SYSTEM",
"SURFACES",
"PAVINGS",
"INFRA_SITE",
            };

            Classes = classes;
        }

        /// <summary>
        /// Update Materials from Server.
        /// </summary>
        /// <param name="force_update">True for force update</param>
        public static void UpdateMaterials(ref string msg, bool force_update = false)
        {
            // Sets ResourceFile and creates a local copy if needed before the file's age is read.
            GetResourceFile();
            LoadingForm msg_ = null;
            // Check if update is needed
            try
            {
                // E.g. a file last written 15 days ago gives 15 > 14 and is refreshed; at exactly
                // 14 days it is not, unless force_update is set.
                if (force_update || (DateTime.Now - File.GetLastWriteTime(ResourceFile)).TotalDays > DatabaseUpdatePeriod)
                {
                    msg_ = new LoadingForm();
                    // With no user, or an expired login, nothing is downloaded; the message shows
                    // for about a second and msg is left unchanged.
                    if (Server.ActiveUser == null || Server.ActiveUser.ExpiredDateTime < DateTime.Now)
                    {
                        msg_ = new LoadingForm("Log in required...");
                        msg_.Show();
                        Thread.Sleep(1000);
                        msg_.Close();
                    }
                    else
                    {
                        msg_ = new LoadingForm("Updating SeltaDex Database...");
                        msg_.Show();
                        // Spells out the same path as ResourceFile.
                        var appdata_fileName = Environment.ExpandEnvironmentVariables(@"%Appdata%") + @"\SeltaDex\resource_dump.json";
                        Server.API.UpdateResourceLibrary(ResourceFile, appdata_fileName, Server.SecurityToken);
                        Thread.Sleep(1000);
                        msg_.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors come back through msg instead of being thrown; on success msg keeps
                // whatever the caller passed in, so callers pass an empty string and test for it
                // afterwards.
                msg = ex.Message;
                if (msg_ != null)
                {
                    msg_.Close();
                }
            }
        }
    }
}
