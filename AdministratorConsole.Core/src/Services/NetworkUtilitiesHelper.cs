/*
 * Network helpers for the console: base URL building, discovery of the server's public IP and host
 * name, listing of local IPv4 addresses and IP geolocation. LookupServerInfo asks two external
 * IP-echo services in turn; each private lookup logs its own failure and returns null, and only
 * when both give null does the caller get an exception. The discovered address is then
 * reverse-resolved through DNS, with the raw IP kept as the host name if that fails. GeoLocateIP
 * fetches a comma-delimited record that IPGeoInfo.CreateFromMaxMind parses into typed fields.
 * ServerInfo and IPGeoInfo are plain holders whose setters only this assembly can reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Security;
using System.Text.RegularExpressions;
using System.Globalization;

namespace AdministratorConsole.Core.Services
{
    public class NetworkUtilitiesHelper
    {
        static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); 

        /// <summary>
        /// Gets the base url of the given server (eg. https://server/)
        /// </summary>
        public static string GetBaseUrl(string server, bool useSSL)
        {
            return "http" + (useSSL ? "s" : "") + "://" + server + "/";
        }

        /// <summary>
        /// The first service is tried before the second, which is queried only when the first
        /// returns null.
        /// </summary>
        public static ServerInfo LookupServerInfo()
        {
            string ip = lookupViaDynDNS();
            if (ip == null)
            {
                ip = lookupViaWIMI();
            }
            if (ip == null)
            {
                _Log.Error("Unable to get server name via any external web service!");
                throw new ApplicationException("Unable to get server name via any external web service!");
            }
            ServerInfo res = null;
            try
            {

                // A reverse DNS lookup of the public address supplies the host name.
                IPHostEntry hostEntry = Dns.GetHostEntry(IPAddress.Parse(ip));
                res = new ServerInfo() { HostName = hostEntry.HostName, IPAddress = ip };
            }
            catch (Exception ex)
            {
                // If reverse lookup fails, the IP doubles as the host name, so the caller still
                // gets a filled ServerInfo and the failure is logged only at Info level.
                res = new ServerInfo() { HostName = ip, IPAddress = ip };
                _Log.Info("Unable to lookup DNS Name of IP: " + ip + " --- using ip as name.", ex);
            }
            return res;
        }

        public static string GetLocalIP()
        {
            string result = string.Empty;
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            if (host != null && host.AddressList != null)
            {
                List<string> gatheredIP = new List<string>();
                foreach (IPAddress address in host.AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        gatheredIP.Add(address.ToString());
                    }
                }
                if (gatheredIP.Count > 0)
                {
                    result = string.Join(",", gatheredIP);
                }
            }
            return result;
        }

        public static IPGeoInfo GeoLocateIP(string ip)
        {
            // Unlike the server lookups, this request has no try, so network or parse failures
            // propagate to the caller.
            WebRequest wrGeoLoc = WebRequest.Create("http://geoip2.maxmind.com/e?l=YOUR_MAXMIND_LICENSE_KEY&i=" + ip);
            wrGeoLoc.Credentials = CredentialCache.DefaultCredentials;
            //Get the comma delimited response.
            WebResponse geoResponse = wrGeoLoc.GetResponse();
            Stream geoResponseStream = geoResponse.GetResponseStream();
            using (StreamReader sr = new StreamReader(geoResponseStream))
            {
                //Read the response and create an IPGeoInfo object
                IPGeoInfo geoInfo = IPGeoInfo.CreateFromMaxMind(sr.ReadToEnd());
                // An error is fatal only when latitude is also 0. A record that carries error text
                // but a parsed latitude is still returned.
                if (!string.IsNullOrEmpty(geoInfo.Error) && geoInfo.Latitude == 0)
                {
                    throw new ApplicationException("The geolocation service returned an error for IP: " + ip + ": " + geoInfo.Error + ": "+geoInfo.Summarize());
                }
                return geoInfo;
            }
        }

        /// <summary>
        /// Returns the address scraped from the first service's HTML, or null after logging on any
        /// failure, so LookupServerInfo can fall back.
        /// </summary>
        static string lookupViaDynDNS()
        {
            try
            {
                WebRequest wrgetip = WebRequest.Create("http://checkip.dyndns.com");
                wrgetip.Credentials = CredentialCache.DefaultCredentials;
                //Get the response from the IP tracking service
                WebResponse getip = wrgetip.GetResponse();
                string responseText = null;
                using (StreamReader sr = new StreamReader(getip.GetResponseStream()))
                {
                    responseText = sr.ReadToEnd();
                }
                //We will likely find what we're looking for right at the end of the response string (HTML response text)
                Regex ipRegex = new Regex(@"Current IP Address: ([0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3})");
                // The pattern anchors on the "Current IP Address: " label so that other numbers in
                // the page are not picked up.
                Match ipMatch = ipRegex.Match(responseText);
                if (!ipMatch.Success)
                {
                    //Not found...
                    throw new Exception("results did not contain the expected!" + responseText);
                }
                // Group 1 holds only the captured address, without the label.
                return ipMatch.Groups[1].Value;
            }
            catch (Exception ex)
            {
                _Log.Error("Error looking up server IP via DynDNS.com", ex);
            }
            return null;
        }
        /// <summary>
        /// The second fallback returns null on any failure; a null from both lookups makes
        /// LookupServerInfo throw.
        /// </summary>
        static string lookupViaWIMI()
        {
            try
            {
                // The response here is matched without a label, so the first dotted-quad-like run
                // in the body is taken.
                HttpWebRequest wrgetip = WebRequest.Create("http://automation.whatismyip.com/n09230945.asp") as HttpWebRequest;
                // A browser-style user agent is sent with this request.
                wrgetip.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:12.0) Gecko/20100101 Firefox/12.0";
                wrgetip.Credentials = CredentialCache.DefaultCredentials;
                //Get the response from the IP tracking service
                WebResponse getip = wrgetip.GetResponse();
                string responseText = null;
                using (StreamReader sr = new StreamReader(getip.GetResponseStream()))
                {
                    responseText = sr.ReadToEnd();
                }
                //We will likely find what we're looking for right at the end of the response string (HTML response text)
                Regex ipRegex = new Regex(@"[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}");
                Match ipMatch = ipRegex.Match(responseText);
                if (!ipMatch.Success)
                {
                    //Not found...
                    throw new Exception("results did not contain the expected!" + responseText);
                }
                // Only the matched address is returned, so extra text or whitespace in the body
                // does not reach Dns and IPAddress.Parse in LookupServerInfo.
                return ipMatch.Value;
            }
            catch (Exception ex)
            {
                _Log.Error("Error looking up server IP via WhatIsMyIP.com", ex);
            }
            return null;
        }

    }
    /// <summary>
    /// Filled only by LookupServerInfo; when reverse DNS fails, HostName equals IPAddress.
    /// </summary>
    public class ServerInfo
    {
        internal string IPAddress { get; set; }
        internal string HostName { get; set; }


    }


    /// <summary>
    /// The private constructor means instances come only from CreateFromMaxMind.
    /// </summary>
    public class IPGeoInfo
    {
        private IPGeoInfo()
        {
        }

        public static IPGeoInfo CreateFromMaxMind(string result)
        {
            // At least 24 comma-separated fields are required because indices 0 through 23 are
            // read. Extra fields are ignored, and fewer fields throw before any object is built.
            string[] arr = result.Split(',');
            if (arr.Length < 24)
            {
                throw new ApplicationException("The GeoLocation response was malformed? " + result);
            }

            IPGeoInfo res = new IPGeoInfo();
            res.CountryCode = arr[0];
            res.CountryName = arr[1];
            res.State = arr[2];
            res.StateName = arr[3];
            res.City = arr[4];
            float lat = 0;
            // Both temporaries are reused across fields, but each property is set only when its
            // own parse succeeds.
            int n = 0;
            // Fields that fail to parse leave the numeric property at 0, which is why a 0 latitude
            // is treated as "no location" by GeoLocateIP. Coordinates are parsed with the invariant culture.
            if (float.TryParse(arr[5], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)) { res.Latitude = lat; }
            if (float.TryParse(arr[6], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)) { res.Longitude = lat; }
            // The integer fields use the default TryParse overload, so an empty or non-numeric
            // field leaves the property at 0.
            if (int.TryParse(arr[7], out n)) { res.MetroCode = n; }
            if (int.TryParse(arr[8], out n)) { res.AreaCode = n; }
            res.TimeZone = arr[9];
            res.Continent = arr[10];
            res.PostalCode = arr[11];
            res.ISPName = arr[12];
            res.NetOwner = arr[13];
            res.Domain = arr[14];
            res.ASNumber = arr[15];
            res.NetSpeed = arr[16];
            res.UserType = arr[17];
            if (int.TryParse(arr[18], out n)) { res.AccuracyRadius = n; }
            if (int.TryParse(arr[19], out n)) { res.CountryConfidence = n; }
            if (int.TryParse(arr[20], out n)) { res.CityConfidence = n; }
            if (int.TryParse(arr[21], out n)) { res.RegionConfidence = n; }
            if (int.TryParse(arr[22], out n)) { res.PostalCodeConfidence = n; }
            // The last field read is error text; GeoLocateIP treats a non-empty value here,
            // together with a 0 latitude, as failure.
            res.Error = arr[23];

            return res;
        }

        internal string Summarize()
        {
            // The State label prints StateName, and the State code itself is left out. Fields are
            // separated by newlines for use in exception messages.
            return string.Format("Country Code: {0}\n Country Name:{1}\nState: {2}\nCity:{3}\nLatitude: {4}\nLongitude: {5}\nMetroCode: {6}\nAreaCode: {7}\nTimeZone: {8}\nContinent: {9}\nPostalCode: {10}\nISP Name: {11}\nNetOwner: {12}\nDomain:{13}\nASNumber: {14}\nNetSpeed: {15}\nUserType: {16}\nAccuracy Radius: {17}\nCountryConfidence: {18}\nCityConfidence: {19}\nRegionConfidence: {20}\nPostalCodeConfidence: {21}\nError: {22}", CountryCode, CountryName, StateName, City, Latitude, Longitude, MetroCode, AreaCode, TimeZone, Continent, PostalCode, ISPName, NetOwner, Domain, ASNumber, NetSpeed, UserType, AccuracyRadius, CountryConfidence, CityConfidence, RegionConfidence, PostalCodeConfidence, Error);
        }

        internal string CountryCode { get; set; }
        internal string CountryName { get; set; }
        internal string State { get; set; }
        internal string StateName { get; set; }
        internal string City { get; set; }
        internal float Latitude { get; set; }
        internal float Longitude { get; set; }
        internal int MetroCode { get; set; }
        internal int AreaCode { get; set; }
        internal string TimeZone { get; set; }
        internal string Continent { get; set; }
        internal string PostalCode { get; set; }
        internal string ISPName { get; set; }
        internal string NetOwner { get; set; }
        internal string Domain { get; set; }
        internal string ASNumber { get; set; }
        internal string NetSpeed { get; set; }
        internal string UserType { get; set; }
        internal int AccuracyRadius { get; set; }
        internal int CountryConfidence { get; set; }
        internal int CityConfidence { get; set; }
        internal int RegionConfidence { get; set; }
        internal int PostalCodeConfidence { get; set; }
        internal string Error { get; set; }
    }
}
