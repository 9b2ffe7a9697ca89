/*
 * Tells whether the LCA service address answers one request within five seconds; any HTTP answer
 * counts, even an error status.
 */
using System;
using System.Net;
using Seltator.Properties;

namespace Seltator
{
    public static class InternetConnection
    {
        /// <summary>
        /// True when the LCA service address answers, whatever the status it answers with.
        /// </summary>
        public static bool ConnectMain()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Settings.Default.ServiceUrl);
                request.Timeout = 5000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                // An error status still carries a response, so the service answered; a timeout or
                // refused connection leaves it null.
                return ex.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
