/*
 * Collects network facts about this machine: its external IP with a reverse-DNS host name, its
 * local IPv4 addresses, and the geolocation of any address through the MaxMind web service.
 * GetBaseUrl builds a base URL once and caches it for the rest of the process.
 */
using Telsavia.Tasks;
using log4net;
using MaxMind.GeoIP2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;


namespace Telsavia.Tasks
{
    internal static class NetworkUtilities
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by the first GetBaseUrl call and returned unchanged afterwards.
        /// </summary>
        private static string _BaseUrl;

        public static ServerInfo LookupServerInfo()
        {
            // A null here means the external IP call failed, and it is turned into an
            // ApplicationException.
            string ip = lookupViaWebService();
            if (ip == null)
            {
                log.Error("Unable to get server name via any external web service!");
                throw new ApplicationException("Unable to get server name via any external web service!");
            }

            ServerInfo result = null;
            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(IPAddress.Parse(ip));
                result = new ServerInfo() { HostName = hostEntry.HostName, IPAddress = ip };
            }
            catch (Exception ex)
            {
                // When reverse DNS fails, the IP doubles as the host name, so a successful IP
                // lookup always yields a ServerInfo.
                result = new ServerInfo() { HostName = ip, IPAddress = ip };
                log.Info("Unable to lookup DNS Name of IP: " + ip + " --- using ip as name.", ex);
            }
            return result;
        }


        public static string GetLocalIP()
        {
            string result = string.Empty;
            System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            if (host != null && host.AddressList != null)
            {
                List<string> ips = new List<string>();
                foreach (System.Net.IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ips.Add(ip.ToString());
                    }
                }
                if (ips.Count > 0)
                {
                    // Several IPv4 addresses are joined with commas, e.g. two adapters give "a,b".
                    // IPv6 addresses are left out, and the result is an empty string when there
                    // are none.
                    result = string.Join(",", ips);
                }
            }
            return result;
        }

        public static IPGeoInfo GeoLocateIP(string ip)
        {
            // Exceptions from the Insights call are not caught here; updateServerLocation catches
            // them and counts them as failures.
            using (var client = new WebServiceClient(0, "<maxmind-license-key>", "geoip.maxmind.com", 3000))
            {
                var response = client.Insights(ip);
                IPGeoInfo result = IPGeoInfo.CreateFromMaxMind(response);
                return result;
            }
        }


        #region MyRegion
        public static string GetBaseUrl(string server, bool useSSL)
        {
            if (!string.IsNullOrEmpty(_BaseUrl))
            {
                return _BaseUrl;
            }
            _BaseUrl = "http" + (useSSL ? "s" : "") + "://" + server + "/";
            return _BaseUrl;
        }
        #endregion


        private static string lookupViaWebService()
        {
            try
            {
                // Any exception is logged and turned into a null return, which LookupServerInfo
                // reports as a failure.
                return ClientFactory.GetAppStatusClient().GetExternalIP();
            }
            catch (Exception ex)
            {
                log.Error("Error looking up server IP via Fabrikam Webservice", ex);
            }
            return null;
        }
    }

    /// <summary>
    /// Holds the external IP and host name returned by LookupServerInfo.
    /// </summary>
    class ServerInfo
    {
        internal string IPAddress { get; set; }
        internal string HostName { get; set; }
    }
}
