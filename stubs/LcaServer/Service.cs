// Stand-in for the LCA web service: an HttpListener on 127.0.0.1 serving login, upload, results,
// the import page, the resource database, materials, benchmarks and resource links.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using NPOI.SS.UserModel;

namespace LcaServer
{
    public class Service : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string storeDir;
        private readonly IDictionary<string, string> users;
        private readonly Calculator calculator;
        private readonly HashSet<string> keys = new HashSet<string>();
        private Thread loop;

        /// <summary>
        /// users maps a name to its password; uploads are kept in storeDir; dataDir holds
        /// resource_dump.json, factors.json and benchmarks.json.
        /// </summary>
        public Service(int port, string dataDir, string storeDir, IDictionary<string, string> users)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            this.storeDir = Path.GetFullPath(storeDir);
            this.users = users;
            calculator = new Calculator(dataDir);
            listener.Prefixes.Add(BaseUrl);
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public string BaseUrl { get; }

        public void Start()
        {
            Directory.CreateDirectory(storeDir);
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true };
            loop.Start();
        }

        public void Stop()
        {
            if (!listener.IsListening)
                return;
            listener.Stop();
            loop.Join(5000);
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>Answers requests one after another until the listener stops.</summary>
        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    try
                    {
                        Answer(context.Response, 500, "text/plain", e.Message);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            NameValueCollection query = request.QueryString;
            bool get = request.HttpMethod == "GET", post = request.HttpMethod == "POST";
            if (get && path == "/")
                Answer(response, 200, "text/plain", "LCA service stand-in");
            else if (post && path == "/api/login")
                Login(request, response);
            else if (post && path == "/api/upload")
                Upload(request, response);
            else if (get && path == "/api/results")
            {
                string stored = Stored(query["fileName"]);
                if (stored == null)
                    Answer(response, 404, "text/plain", "No upload named " + query["fileName"]);
                else
                    Answer(response, 200, "application/vnd.ms-excel", calculator.ResultsWorkbook(stored));
            }
            else if (get && path == "/import")
            {
                string stored = Stored(Path.GetFileName(query["importFilePath"] ?? ""));
                if (stored == null || stored != query["importFilePath"])
                    Answer(response, 404, "text/plain", "Unknown import");
                else
                    Answer(response, 200, "text/html", calculator.ImportPage(stored));
            }
            else if (get && path == "/api/resources")
                Answer(response, 200, "application/json", calculator.DatabaseText);
            else if (get && path == "/api/materials")
                Answer(response, 200, "application/json", calculator.MaterialsJson());
            else if (get && path == "/api/benchmarks")
                Answer(response, 200, "application/json", calculator.BenchmarksText);
            else if (get && path == "/api/benchmarks2")
                Answer(response, 200, "application/json", calculator.BenchmarksByClassJson());
            else if (get && path == "/api/link" && calculator.Find(query["id"]) != null)
                Answer(response, 200, "text/plain", BaseUrl + "resource/" + Uri.EscapeDataString(query["id"]));
            else if (get && path.StartsWith("/resource/") && calculator.Find(Uri.UnescapeDataString(path.Substring(10))) is var resource && resource != null)
                Answer(response, 200, "text/html", calculator.ResourcePage(resource));
            else
                Answer(response, 404, "text/plain", "Not found");
        }

        /// <summary>A right name and password give a new key, valid for 30 days; anything else 401.</summary>
        private void Login(HttpListenerRequest request, HttpListenerResponse response)
        {
            NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(ReadBody(request)));
            string name = form["username"] ?? "", password = form["password"] ?? "";
            if (name == "" || !users.TryGetValue(name, out string expected) || expected != password)
            {
                Answer(response, 401, "text/plain", "Wrong user name or password");
                return;
            }
            string key = Guid.NewGuid().ToString();
            lock (keys)
                keys.Add(key);
            string json = "{\"key\":\"" + key + "\",\"expired\":\"" + DateTime.UtcNow.AddDays(30).ToString("o") + "\"}";
            Answer(response, 200, "application/json", json);
        }

        /// <summary>
        /// Stores importFile as storeDir/fileToken and answers its full path: 204 when a field is
        /// missing, 401 for a key never issued, 400 when the file is no workbook.
        /// </summary>
        private void Upload(HttpListenerRequest request, HttpListenerResponse response)
        {
            Dictionary<string, byte[]> parts = ReadMultipart(request);
            string Field(string name) => parts.TryGetValue(name, out byte[] value) ? Encoding.UTF8.GetString(value) : "";
            string fileToken = Field("fileToken"), key = Field("key");
            if (fileToken == "" || Field("securityToken") == "" || !parts.TryGetValue("importFile", out byte[] file) || file.Length == 0)
            {
                Answer(response, 204, "text/plain", "");
                return;
            }
            bool issued;
            lock (keys)
                issued = keys.Contains(key);
            if (key != "" && !issued)
            {
                Answer(response, 401, "text/plain", "Unknown key");
                return;
            }
            try
            {
                WorkbookFactory.Create(new MemoryStream(file)).Close();
            }
            catch (Exception e)
            {
                Answer(response, 400, "text/plain", "Not a workbook: " + e.Message);
                return;
            }
            string stored = Path.Combine(storeDir, Path.GetFileName(fileToken));
            File.WriteAllBytes(stored, file);
            Answer(response, 200, "text/plain", stored);
        }

        /// <summary>The full path of an upload kept under this name, or null.</summary>
        private string Stored(string name)
        {
            if (string.IsNullOrEmpty(name) || name != Path.GetFileName(name))
                return null;
            string path = Path.Combine(storeDir, name);
            return File.Exists(path) ? path : null;
        }

        /// <summary>
        /// Splits a multipart/form-data body into its parts by name, on bytes: each part starts
        /// after "--boundary", its headers end at an empty line, its content ends before CRLF "--boundary".
        /// </summary>
        private static Dictionary<string, byte[]> ReadMultipart(HttpListenerRequest request)
        {
            var parts = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            Match boundaryMatch = Regex.Match(request.ContentType ?? "", "boundary=(?:\"([^\"]*)\"|([^;\\s]*))", RegexOptions.IgnoreCase);
            if (!boundaryMatch.Success)
                return parts;
            string boundary = boundaryMatch.Groups[1].Success ? boundaryMatch.Groups[1].Value : boundaryMatch.Groups[2].Value;
            byte[] body = ReadBody(request);
            byte[] first = Encoding.ASCII.GetBytes("--" + boundary), next = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int position = IndexOf(body, first, 0);
            while (position >= 0)
            {
                int start = position + first.Length;
                if (start + 1 >= body.Length || (body[start] == '-' && body[start + 1] == '-'))
                    break;
                int headersEnd = IndexOf(body, headerEnd, start);
                if (headersEnd < 0)
                    break;
                int contentStart = headersEnd + headerEnd.Length;
                int contentEnd = IndexOf(body, next, contentStart);
                if (contentEnd < 0)
                    break;
                string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
                Match name = Regex.Match(headers, ";\\s*name\\s*=\\s*(?:\"([^\"]*)\"|([^;\\r\\n]*))", RegexOptions.IgnoreCase);
                if (name.Success)
                {
                    var content = new byte[contentEnd - contentStart];
                    Buffer.BlockCopy(body, contentStart, content, 0, content.Length);
                    parts[name.Groups[1].Success ? name.Groups[1].Value : name.Groups[2].Value.Trim()] = content;
                }
                position = contentEnd + 2;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var body = new MemoryStream())
            {
                request.InputStream.CopyTo(body);
                return body.ToArray();
            }
        }

        private static void Answer(HttpListenerResponse response, int status, string contentType, string text)
        {
            Answer(response, status, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void Answer(HttpListenerResponse response, int status, string contentType, byte[] content)
        {
            response.StatusCode = status;
            if (status != 204)
            {
                response.ContentType = contentType;
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
            }
            response.Close();
        }
    }
}
