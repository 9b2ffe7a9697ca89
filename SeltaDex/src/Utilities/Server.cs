/*
 * Holds the process-wide login state and API client used to talk to the SeltaDex server. The
 * static constructor creates the user and API objects and passes cache.bin to API.ResetCache when
 * that file exists, storing any failure in ServerError. CheckLogin requires an internet
 * connection, no setup error and an unexpired ActiveUser, then syncs the material database through
 * ResourceCollection.UpdateMaterials; EtoLogin replaces ActiveUser after a login dialog.
 */
using Seltator;
using Eto.Forms;
using Grasshopper.Kernel;
using SeltaDex.UIWidgets;
using System;
using System.IO;

namespace SeltaDex.Utilities
{
    /// <summary>
    /// All static methods & properties regarding interacting with the server..
    /// </summary>
    public static class Server
    {
        /// <summary>
        /// Non-empty after a failed static setup; CheckLogin then fails every check with this
        /// message.
        /// </summary>
        public static string ServerError = "";
        /// <summary>
        /// Passed to the API when ResourceCollection.UpdateMaterials downloads the database.
        /// </summary>
        public static string SecurityToken = "YOUR_SECURITY_TOKEN";
        public static string OriginartingSystem = "Rhino/Grasshopper";
        public static string HelpURL = "https://help.example/hc/en-us/articles/grasshopper-integration";
        public static User ActiveUser { get; set; }
        public static Interface API { get; set; }

        static Server()
        {

            // API
            try
            {
                var cacheFile = Environment.ExpandEnvironmentVariables(@"%Appdata%") + @"\SeltaDex\cache.bin";
                ActiveUser = new User();
                API = new Interface();

                if (File.Exists(cacheFile))
                {
                    API.ResetCache(cacheFile);
                }
            }
            catch (Exception ex)
            {
                ServerError = ex.Message;
            }
        }

        /// <summary>
        /// Check if user is logged in.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool CheckLogin(out string msg)
        {
            msg = "";
            try
            {
                // Checks run in order: connection first, then setup errors, then the user's
                // expiry.
                if (!InternetConnection.ConnectMain())
                {
                    msg = "Check internet connection";
                    return false;
                }

                if (ServerError != "")
                {
                    msg = ServerError;
                    return false;
                }
                else if (ActiveUser != null && ActiveUser.ExpiredDateTime > DateTime.Now)
                {
                    // Synchronize resources
                    ResourceCollection.UpdateMaterials(ref msg);
                    // A non-empty msg from UpdateMaterials means the sync failed, so the login
                    // check fails as well.
                    if (msg != "")
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    msg = "Login action required";
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            return false;
        }

        public static void EtoLogin(GH_Component component)
        {
            try
            {
                var dialog = new LoginDialog();
                dialog.ShowModal();
                // ActiveUser changes only when the dialog is confirmed; a cancelled dialog keeps
                // the current user.
                if (dialog.Result == DialogResult.Ok)
                {
                    ActiveUser = API.ApiLogin(dialog.Username, dialog.Password);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dialog or the login call go on to the caller.
                throw ex;
            }
        }

    }
}
