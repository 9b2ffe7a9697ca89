using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using RestSharp;
using Seltator.Properties;

namespace Seltator
{
    /// <summary>
    /// Calls to the LCA service at Settings.Default.ServiceUrl. The security token and the
    /// originating system set by getSecurityToken go with the requests that follow.
    /// </summary>
    public static class Http
    {
        static string securityToken = "";
        static string originatingSystem = "";

        public static void getSecurityToken(string token, string originatingsystem)
        {
            securityToken = token ?? "";
            originatingSystem = originatingsystem ?? "";
        }

        static RestResponse Execute(RestRequest request)
        {
            using (var client = new RestClient(Settings.Default.ServiceUrl))
            {
                return client.Execute(request);
            }
        }

        /// <summary>
        /// The login the service gives for this name and password, or null when it refuses or
        /// does not answer.
        /// </summary>
        public static User Login(string user, string password)
        {
            var request = new RestRequest("api/login", Method.Post);
            request.AddParameter("username", user);
            request.AddParameter("password", password);
            RestResponse response = Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
                return null;
            JObject login = JObject.Parse(response.Content);
            return new User((string)login["key"], (DateTime)login["expired"]);
        }

        /// <summary>
        /// Uploads the sheet with the saved login key. Returns the path the service stored it
        /// under; throws when the service refuses it.
        /// </summary>
        public static string CallFileUpload(string filePath, bool calculate, string pluginVersion, bool openImportPage)
        {
            string fileName = Path.GetFileName(filePath);
            var request = new RestRequest("api/upload", Method.Post);
            request.AlwaysMultipartFormData = true;
            request.AddParameter("fileToken", fileName);
            request.AddParameter("securityToken", securityToken);
            request.AddParameter("key", Settings.Default.key ?? "");
            request.AddParameter("calculate", calculate.ToString());
            request.AddParameter("originatingSystem", originatingSystem);
            request.AddParameter("pluginVersion", pluginVersion);
            request.AddFile("importFile", File.ReadAllBytes(filePath), fileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            RestResponse response = Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
                throw new WebException("Upload of " + fileName + " failed: " + (int)response.StatusCode + " " + response.ErrorMessage);
            return response.Content;
        }

        /// <summary>
        /// The service's results for an uploaded file as a stream, or null.
        /// </summary>
        public static Stream GetResultsHttpTask(string filePath, string fileName, string version, string pluginVersion)
        {
            var request = new RestRequest("api/results");
            request.AddQueryParameter("fileName", fileName);
            request.AddQueryParameter("version", version);
            request.AddQueryParameter("pluginVersion", pluginVersion);
            RestResponse response = Execute(request);
            if (response.StatusCode != HttpStatusCode.OK || response.RawBytes == null)
                return null;
            return new MemoryStream(response.RawBytes);
        }

        /// <summary>
        /// Uploads the sheet for import on the web and opens the import page in the browser.
        /// Returns the page's address, also when no browser could be started.
        /// </summary>
        public static string startHttpTask(string filePath, string fileName, string version, string pluginVersion)
        {
            string storedPath = CallFileUpload(filePath, false, pluginVersion, false);
            string url = Settings.Default.ServiceUrl + "import?importFilePath=" + Uri.EscapeDataString(storedPath)
                + "&filename=" + Uri.EscapeDataString(fileName)
                + "&version=" + Uri.EscapeDataString(version ?? "")
                + "&addOnVersion=" + Uri.EscapeDataString(pluginVersion ?? "")
                + "&originatingSystem=" + Uri.EscapeDataString(originatingSystem);
            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {
            }
            return url;
        }

        /// <summary>
        /// Downloads the resource database to tempPath and, when it reads, puts it at filePath.
        /// Returns how many resources it holds, 0 on failure.
        /// </summary>
        public static int GetResourceLibrary(string filePath, string tempPath)
        {
            RestResponse response = Execute(new RestRequest("api/resources"));
            if (response.StatusCode != HttpStatusCode.OK || response.RawBytes == null)
                return 0;
            File.WriteAllBytes(tempPath, response.RawBytes);
            int count;
            try
            {
                count = ((JArray)JObject.Parse(File.ReadAllText(tempPath))["resources"]).Count;
            }
            catch (Exception)
            {
                return 0;
            }
            if (Path.GetFullPath(tempPath) != Path.GetFullPath(filePath))
                File.Copy(tempPath, filePath, true);
            return count;
        }

        public static bool RefreshMaterials(string filePath)
        {
            return Download("api/materials", filePath);
        }

        public static bool RefreshBenchmarks(string filePath)
        {
            return Download("api/benchmarks", filePath);
        }

        public static bool RefreshBenchmarks2(string filePath)
        {
            return Download("api/benchmarks2", filePath);
        }

        static bool Download(string resource, string filePath)
        {
            RestResponse response = Execute(new RestRequest(resource));
            if (response.StatusCode != HttpStatusCode.OK || response.RawBytes == null)
                return false;
            File.WriteAllBytes(filePath, response.RawBytes);
            return true;
        }

        /// <summary>
        /// The address of the resource's page, "" when the service does not know the resource.
        /// </summary>
        public static string GetMaterialLink(string id, string pluginVersion)
        {
            var request = new RestRequest("api/link");
            request.AddQueryParameter("id", id);
            RestResponse response = Execute(request);
            return response.StatusCode == HttpStatusCode.OK ? response.Content : "";
        }
    }
}
