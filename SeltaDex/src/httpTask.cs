/*
 * Uploads an exported spreadsheet as a multipart form POST and, on success, opens the shell's
 * default handler for a configured URL with the server's reply passed as a query parameter.
 * startHttpTask loads settings through getConfig and calls CallFileUpload, which builds the body
 * with GetMultipartFormData and sends it through MultipartFormDataPost and PostForm. startHttpTask
 * then reads the static errStatus and SeltatorPostResponse that the upload left behind. Every
 * outcome comes back as a string: "success", an exception message, a configured error text, or the
 * status value itself.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Mime;
using System.Net.NetworkInformation;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace SeltaDex
{
    public class httpTask
    {
        /// <summary>
        /// UTF-8 encodes every boundary, header and text field of the body; file bytes are written
        /// exactly as given.
        /// </summary>
        private static readonly Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// One file part of a multipart body. A null FileName falls back to the field name and a
        /// null ContentType to application/octet-stream when the part header is written.
        /// </summary>
        public class FileParameter
        {
            public byte[] File { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }
            public FileParameter(byte[] file) : this(file, null) { }
            public FileParameter(byte[] file, string filename) : this(file, filename, null) { }
            public FileParameter(byte[] file, string filename, string contenttype)
            {
                File = file;
                FileName = filename;
                ContentType = contenttype;
            }
        }

        /// <summary>
        /// These statics hold state shared between calls. CallFileUpload sets errStatus and
        /// SeltatorPostResponse, and startHttpTask reads them afterwards, so the two calls must run
        /// in that order on one thread.
        /// </summary>
        public static string upload_url;
        public static string browser_url;
        public static string help_url;
        public static string securitytoken;
        public static string SeltatorPostResponse;
        public static string errStatus;
        public static string errString;
        public static string errAddress;

        /// <summary>
        /// Reloads every setting from the config file on each call, so the values always reflect
        /// the file at the moment of the upload; a missing key yields "" from readConfig rather
        /// than an exception.
        /// </summary>
        public static void getConfig()
        {
            upload_url = readConfig.getConfigByKey("upload_url");
            browser_url = readConfig.getConfigByKey("browser_url");
            help_url = readConfig.getConfigByKey("help_url");
            securitytoken = "YOUR_SECURITY_TOKEN"; //This is the securitytoken created for TEKLA initiative
            errString = readConfig.getConfigByKey("errormessage");
            errAddress = "\"http://www.lca-service.example/app/sec/importMapper?applicationId=IFC&importMapperId=IFCFromSimpleBIM\"";
        }

        /// <summary>
        /// filePath is the file read from disk; fileName and version only travel into the browser
        /// URL. A 200 status with a null or empty body returns the configured error text with a
        /// link instead of "success".
        /// </summary>
        public static string startHttpTask(string filePath, string fileName, string version)
        {
            getConfig();
            CallFileUpload(filePath);
            if (errStatus == "200")
            {
                if (SeltatorPostResponse != "" && SeltatorPostResponse != null)
                {
                    // Parameters appear in the query string in this insertion order, because
                    // ToQueryString walks AllKeys, which keeps the order in which keys were added.
                    NameValueCollection queryParameters = new NameValueCollection()
                    {
                        {"applicationId","IFC"},
                        {"importMapperId", "IFCFromSimpleBIM"},
                        {"importFilePath", SeltatorPostResponse},
                        {"addOnVersion", "1.0.1"},
                        {"originatingSystem", "Tekla"},
                        {"filename", fileName},
                        {"teklaVersion", version}
                    };
                    string browserUrl = browser_url + ToQueryString(queryParameters);
                    Debug.Print(browserUrl);
                    try
                    {
                        // Starting a URL as a process hands it to the shell; if that throws, the
                        // exception message is returned instead of "success".
                        Process.Start(browserUrl);
                    }
                    catch (Exception e)
                    {
                        return e.Message;
                    }
                    return "success";
                }
                else
                {
                    return errString + " <a href=" + errAddress + ">SeltaDex</a>";
                }
            }
            else
            {
                // 204, 401 and 400 map to configured messages. Any other errStatus is already a
                // composed message from CallFileUpload and is returned unchanged.
                switch (errStatus)
                {
                    case "204":
                        return readConfig.getConfigByKey("err_204");

                    case "401":
                        return readConfig.getConfigByKey("err_401");

                    case "400":
                        return readConfig.getConfigByKey("err_400");
                }
                return errStatus;
            }
        }

        /// <summary>
        /// Builds "?k=v&amp;k=v" with keys and values percent-escaped, one pair per value, so a key
        /// holding two values appears twice. Example: a single pair a = "x y" gives "?a=x%20y". An
        /// empty collection gives just "?".
        /// </summary>
        public static string ToQueryString(NameValueCollection nvc)
        {
            var sb = new StringBuilder("?");
            bool first = true;

            foreach (string key in nvc.AllKeys)
            {
                foreach (string value in nvc.GetValues(key))
                {
                    if (!first)
                    {
                        sb.Append("&");
                    }

                    sb.AppendFormat("{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(value));
                    first = false;
                }
            }
            return sb.ToString();
        }


        public static HttpWebResponse MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters)
        {
            // Ten dashes plus a GUID in "N" form (32 hex digits) give each request its own
            // boundary string.
            string formDataBoundary = $"----------{Guid.NewGuid():N}";
            string contentType = "multipart/form-data; boundary=" + formDataBoundary;

            // The body is built completely in memory first, so its exact byte count is known
            // before the request stream is opened.
            byte[] formData = GetMultipartFormData(postParameters, formDataBoundary);

            return PostForm(postUrl, userAgent, contentType, formData);
        }

        private static HttpWebResponse PostForm(string postUrl, string userAgent, string contentType, byte[] formData)
        {
            HttpWebRequest request = WebRequest.Create(postUrl) as HttpWebRequest;

            // WebRequest.Create returns a different request type for non-HTTP schemes such as
            // file:, and the as-cast then yields null.
            if (request == null)
            {
                throw new NullReferenceException("request is not a http request");
            }

            // Add these, as we're doing a POST
            request.Method = "POST";
            request.ContentType = contentType;
            request.UserAgent = userAgent;
            request.CookieContainer = new CookieContainer();
            // We need to count how many bytes we're sending. 
            request.ContentLength = formData.Length;
            request.PreAuthenticate = true;
            request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequested;

            // The entire body is written before GetResponse, matching the ContentLength set above
            // byte for byte.
            using (Stream requestStream = request.GetRequestStream())
            {
                // Push it out there
                requestStream.Write(formData, 0, formData.Length);
                requestStream.Close();
            }
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// Writes each parameter as "--boundary", its headers, a blank line and its content, with
        /// CRLF between parts and "--boundary--" after the last. Non-file values are formatted as
        /// text, so a null value becomes an empty field. Example: field a = 1 with boundary B gives
        /// "--B", CRLF, the Content-Disposition line, CRLF CRLF, "1", then CRLF "--B--" CRLF.
        /// </summary>
        private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
        {
            // Set up variables
            Stream formDataStream = new MemoryStream();
            bool needsCLRF = false;

            foreach (KeyValuePair<string, object> param in postParameters)
            {
                // Add a CRLF to allow multiple parameters to be added.
                // Skip it on the first parameter, add it to subsequent parameters.
                if (needsCLRF)
                    formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

                needsCLRF = true;

                // File parts get a filename and Content-Type header, and their bytes follow the
                // header directly rather than being formatted as text.
                if (param.Value is FileParameter)
                {
                    FileParameter fileToUpload = (FileParameter)param.Value;

                    // Add just the first part of this param, since we will write the file data directly to the Stream
                    string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: {3}\r\n\r\n",
                        boundary,
                        param.Key,
                        fileToUpload.FileName ?? param.Key,
                        fileToUpload.ContentType ?? "application/octet-stream");

                    formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));

                    // Write the file data directly to the Stream, rather than serializing it to a string.
                    formDataStream.Write(fileToUpload.File, 0, fileToUpload.File.Length);
                }
                else
                {
                    string postData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}", boundary, param.Key, param.Value);
                    formDataStream.Write(encoding.GetBytes(postData), 0, encoding.GetByteCount(postData));
                }
            }

            // Add the end of the request.  Start with a newline
            string footer = "\r\n--" + boundary + "--\r\n";
            formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

            // Dump the Stream into a byte[]
            formDataStream.Position = 0;
            byte[] formData = new byte[formDataStream.Length];
            formDataStream.Seek(0, SeekOrigin.Begin);
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Flush();
            formDataStream.Close();

            return formData;
        }



        /// <summary>
        /// Reads the whole file into memory and posts it with three fields. It sets errStatus to
        /// "200", "204", "401" or "400", or to a composed message, and sets SeltatorPostResponse
        /// only on 200.
        /// </summary>
        public static void CallFileUpload(string filePath)
        {
            // The bare file name serves both as the fileToken field and as the file part's
            // filename.
            string filename = System.IO.Path.GetFileName(filePath);

            Debug.Print("the file is located in: " + filePath);
            Debug.Print("the file is named: " + filename);

            // Load file from stream!
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            byte[] fileBytes = new byte[fileStream.Length];
            fileStream.Read(fileBytes, 0, fileBytes.Length);
            fileStream.Close();

            // Set up the parameters to be posted
            Dictionary<string, object> postParameters = new Dictionary<string, object>();
            // Three fields are sent: the file name as fileToken, the security token, and the file
            // bytes as importFile with an Excel content type.
            postParameters.Add("fileToken", filename);
            postParameters.Add("securityToken", securitytoken);
            postParameters.Add("importFile", new FileParameter(fileBytes, filename, "application/msexcel"));

            // Create request and receive response
            string userAgent = "Tekla";
            try
            {
                HttpWebResponse response = MultipartFormDataPost(upload_url, userAgent, postParameters);

                // Get response
                StreamReader responseReader = new StreamReader(response.GetResponseStream());

                Debug.Write(response.StatusCode);
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        Debug.WriteLine(HttpStatusCode.OK.ToString());
                        // The response body is read only for a 200 status; it becomes the
                        // importFilePath parameter in startHttpTask.
                        SeltatorPostResponse = responseReader.ReadToEnd();
                        Debug.Print(SeltatorPostResponse);
                        errStatus = "200";
                        break;

                    case HttpStatusCode.NoContent:
                        Debug.WriteLine("Missing necessary parameters");
                        errStatus = "204";
                        break;

                    case HttpStatusCode.Unauthorized:
                        Debug.WriteLine(HttpStatusCode.Unauthorized.ToString());
                        errStatus = "401";
                        break;

                    case HttpStatusCode.BadRequest:
                        Debug.WriteLine(HttpStatusCode.BadRequest.ToString());
                        errStatus = "400";
                        break;

                    // Other statuses combine the configured unknown-state text with the status
                    // name. For example, 202 gives that text followed by " Accepted".
                    default:
                        Debug.WriteLine(response.StatusCode.ToString());
                        string state = readConfig.getConfigByKey("err_unknown_state");
                        errStatus = state + " " + response.StatusCode.ToString();
                        break;
                }

                // Closing the response releases the connection whether or not its body was read.
                response.Close();
            }
            catch (Exception e)
            {
                // Any exception here, from the network call or from the response handling, sets
                // errStatus to the no-status text plus the exception message. The same text is
                // also stored in errString until the next getConfig.
                string state = errString = readConfig.getConfigByKey("err_nostatus");
                errStatus = state + " " + e.Message;
            }
        }

    }
}
