/*
 * Gathers network facts about this machine. LookupServerInfo gets the external IP from an
 * application-status client and adds a reverse-DNS name; lookupViaWebService turns any failure
 * into null, and LookupServerInfo then throws. GetLocalIP lists the local IPv4 addresses,
 * GeoLocateIP queries the MaxMind GeoIP2 web service, and GetBaseUrl builds a server's base URL
 * and caches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Dalrafen.SkyScraperMonitor;
using System.Reflection;
using Telsavia.Tasks;

namespace Telsavia.Tasks
{
    static class NetworkUtilities
    {                      
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by the first GetBaseUrl call and then shared process-wide.
        /// </summary>
        private static String _BaseUrl = null;

        private const int GeoIpAccountId = 0;
        private const String GeoIpLicenseKey = "YOUR_MAXMIND_LICENSE_KEY";

        public static ServerInfo LookupServerInfo()
        {
            String ip = lookupViaWebService();
            if (ip == null)
            {
                log.Error("Unable to get server name via any external web service!");
                throw new ApplicationException("Unable to get server name via any external web service!");
            }

            ServerInfo server = null;
            try
            {
                // Reverse lookup. When it fails, the IP doubles as the host name, so HostName is
                // never null in the returned object.
                var hostEntry = Dns.GetHostEntry(IPAddress.Parse(ip));
                server = new ServerInfo() { HostName = hostEntry.HostName, IPAddress = ip };
            }
            catch (Exception e)
            {               
                server = new ServerInfo() { HostName = ip, IPAddress = ip };
                log.Info("Unable to lookup DNS Name of IP: " + ip + " --- using ip as name.", e);
            }
            return server;
        }

        public static String GetLocalIP()
        {
            String ipString = String.Empty;

            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());

            if (host != null && host.AddressList != null)
            {
                //FIX for machines with wireless virtual adapters from virtualbox.
                List<String> ips = new List<String>();
                foreach (IPAddress ip in host.AddressList)
                {
                    // Only IPv4 entries are kept. Example: two IPv4 addresses A and B give "A,B";
                    // if none is found, the result is an empty string.
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ips.Add(ip.ToString());                       
                    }
                }
                if (ips.Count > 0) {
                    ipString = String.Join(",", ips);
                }
            }

            return ipString;
        }
        public static IPGeoInfo GeoLocateIP(String ip)
        {
            // The client lives for a single Insights lookup; exceptions from that lookup are not
            // caught here.
            using (var wsc = new MaxMind.GeoIP2.WebServiceClient(GeoIpAccountId, GeoIpLicenseKey, null, "geoip.maxmind.com", 3000, false, null))
            {
                MaxMind.GeoIP2.Responses.InsightsResponse result = wsc.Insights(ip);
                return IPGeoInfo.CreateFromMaxMind(result);
            }
        }


        public static String GetBaseUrl(String server, Boolean useSSL)
        {
            if (!String.IsNullOrEmpty(_BaseUrl))
            {
                return _BaseUrl;
            }

            _BaseUrl = "http" + (useSSL ? "s" : "") + "://" + server + "/";
            return _BaseUrl;
        }

        private static String lookupViaWebService()
        {
            try
            {
                // Any exception, including one from the client factory, is logged and turned into
                // null.
                var client = ClientFactory.GetAppStatusClient();
                return client.GetExternalIP();
            }
            catch (Exception e)
            {
                log.Error("Error looking up server IP via Contoso Webservice", e);
            }

            return null;
        }
    }

    /// <summary>
    /// HostName holds either the reverse-DNS name or the IP itself.
    /// </summary>
    class ServerInfo
    {
        internal String IPAddress { get; set; }
        internal String HostName { get; set; }
    }
}
