using System;
using System.Net.Http;

namespace Raumplaner2
{
    /// <summary>
    /// Reads the newest program version from the web site.
    /// </summary>
    public class Updates
    {
        // Path of the version text under the web address.
        public static string g_sVersion = "/version.txt";

        /// <summary>
        /// Returns the version text found at sUrl, or a short notice when it cannot be read.
        /// </summary>
        public string GetVersionInfo(string sUrl)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(10);
                    return client.GetStringAsync(sUrl).GetAwaiter().GetResult().Trim();
                }
            }
            catch (Exception)
            {
                return "nicht abrufbar";
            }
        }
    }
}
