/*
 * Keeps the LocalServers table in step with machines seen on the network, and fills in where they
 * are located. Each Poll first reads the OpenVPN status log. It matches every listed client to an
 * existing LocalServer record by IP and certificate, then by certificate, then by IP, then by
 * name, and inserts a "VPN" record when none fits. It then looks up locations for "LAN" records
 * that have an external IP but no location. Each pass opens its own data context and submits once
 * at the end, logging and resolving any concurrency conflicts. Geolocation goes through
 * NetworkUtilities.GeoLocateIP and shares a per-instance failure counter that turns it off after
 * repeated errors.
 */
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.Objects;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks
{
    internal class ConnectedMachineManager
    {
        /// <summary>
        /// Number of geolocation failures tolerated. The check uses "greater than", so lookups stop
        /// after the fourth failure in a row, not the third.
        /// </summary>
        private const int MAX_GEOLOCATE_ERRORS = 3;
        /// <summary>
        /// Counts consecutive geolocation failures for this instance and is reset to zero on every
        /// successful lookup. Once it passes MAX_GEOLOCATE_ERRORS, updateServerLocation returns
        /// before trying, so no success can reset it and geolocation stays off for the life of this
        /// object.
        /// </summary>
        private int _numGeolocateErrors = 0;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public enum RequiresRegistrationEnum
        {
            Unknown,
            Yes,
            No
        }
        internal RequiresRegistrationEnum RequiresRegistration { get; private set; }
        internal bool IsRegistered { get; private set; }
        private Settings _settings;
        private string _connStr;

        /// <summary>
        /// The connection string opens a fresh data context in each poll pass. The settings supply
        /// the geolocation switch and an optional OpenVPN folder.
        /// </summary>
        internal ConnectedMachineManager(string connStr, Settings settings)
        {
            _connStr = connStr;
            this.RequiresRegistration = RequiresRegistrationEnum.Unknown;
            this.IsRegistered = false;
            _settings = settings;
        }


        /// <summary>
        /// Runs the VPN pass first and then the LAN pass, each with its own data context.
        /// </summary>
        internal void Poll()
        {
            pollVPNstatus();
            updateLANServers();
        }

        /// <summary>
        /// Only LAN records with an ExternalIP and a null Location are tried, so a server that
        /// already has a location is not looked up again. Changes are submitted only when at least
        /// one call to updateServerLocation reports a change. Geolocation being off, an empty IP,
        /// an unchanged location or an error all return false.
        /// </summary>
        private void updateLANServers()
        {
            log.Debug("Updating LAN Servers");
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                List<LocalServer> lanServers = context.LocalServers.Where(s => s.ConnectionType == "LAN").ToList();
                // Despite its name, this becomes true as soon as any one server changed, not only
                // when all of them did.
                bool allok = false;
                foreach (LocalServer lanServer in lanServers)
                {
                    if (lanServer.ExternalIP != null && lanServer.Location == null)
                    {
                        log.Debug("Updating location for server: " + lanServer.Name);
                        if (updateServerLocation(lanServer))
                        {
                            allok = true;
                        }
                    }
                }
                if (allok)
                {
                    try
                    {
                        // ContinueOnConflict attempts every pending change and gathers all
                        // conflicts before throwing, so the catch below can list each conflicting
                        // object rather than only the first.
                        context.SubmitChanges(ConflictMode.ContinueOnConflict);
                    }
                    catch (ChangeConflictException ex)
                    {
                        var updateError = ex.Message;
                        log.Error("Concurrency error when submitting local server changes", ex);
                        log.Error("The following objects are in conflict:");
                        // Any conflicts logged
                        foreach (ObjectChangeConflict occ in context.ChangeConflicts)
                        {
                            log.Error("  - " + occ.Object.ToString());
                        }
                        // resolve errors by forcing the db values:
                        foreach (ObjectChangeConflict occ in context.ChangeConflicts)
                        {
                            // Each conflict is logged above before it is resolved here. No further
                            // SubmitChanges follows in this method.
                            occ.Resolve();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception when submitting changes!", ex);
                    }
                }
            }



        }


        /// <summary>
        /// Returns the number of servers inserted during this pass. The result is 0 when the status
        /// file is missing or empty, or when every client matched an existing record.
        /// </summary>
        private int pollVPNstatus()
        {
            int numNewServers = 0;
            //openvpn-status
            //https://community.openvpn.net/openvpn/wiki/Openvpn23ManPage
            //Also %ProgramFiles%. E.g. "C:\\Program Files (x86)\\OpenVPN\\log\\openvpn-status.log"

            string fileName = findVPNstatusFile();
            // findVPNstatusFile signals a missing file with string.Empty, so this comparison is
            // how the method learns there is nothing to read.
            if (fileName == string.Empty) return 0;//nothing to do.



            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                // All LocalServer rows are loaded once before parsing, and the matching below
                // searches this in-memory list. Records inserted in this pass are added to the
                // context but not to this list.
                List<LocalServer> servers = context.LocalServers.ToList();

                string[] lines = getFileLines(fileName);

                // getFileLines returns null rather than an empty array for a file with no lines,
                // so both cases are checked.
                if (lines == null || lines.Length == 0)
                {
                    log.Info("VPN status log file is empty. No machines currently connected via VPN.");
                    return 0;
                }
                bool doneReading = false;
                bool inConnectedClients = false;
                bool requiresSubmit = false;
                int pos = 0;
                // Lines before the client header are skipped, lines after it are parsed as
                // clients, and "GLOBAL STATS" ends the loop. If that marker never appears, reading
                // runs to the end of the file.
                while (!doneReading && pos < lines.Length)
                {
                    string line = lines[pos];
                    if (line == "Virtual Address,Common Name,Real Address,Last Ref")
                    {
                        inConnectedClients = true;
                        pos++; continue;
                    }
                    //The next two lines we ignore...
                    //"OpenVPN CLIENT LIST"
                    //"Updated,Thu Feb 9 13:59:53 2012"

                    //but the next line means we're done with those lines
                    if (line == "GLOBAL STATS")
                    {
                        doneReading = true;
                        // No pos++ is needed here because doneReading stops the loop at once.
                        continue;
                    }
                    if (inConnectedClients) //then we're interested
                    {
                        //SAMPLE:
                        //10.1.10.6,SERVER01,203.0.113.64:22574,Sat Mar 31 03:49:52 2012
                        string[] entries = line.Split(',');
                        // Only lines with exactly four comma-separated fields are taken as
                        // clients. Any other line in that section, including a blank one, is
                        // skipped.
                        if (entries != null && entries.Length == 4)
                        {
                            string ipAddress = entries[0];
                            string certId = entries[1];
                            string ip_port = entries[2];
                            int portIndex = ip_port.IndexOf(':');
                            // Keeps only the part before the first colon, e.g. "host:5000" becomes
                            // "host". A value with no colon, or one that starts with a colon, is
                            // kept whole.
                            if (portIndex > 0)
                            {
                                ip_port = ip_port.Substring(0, portIndex);
                            }
                            string lastConnection = entries[3];
                            DateTime dtLastConn;
                            // The time is parsed as local time with the invariant culture:
                            // weekday, month abbreviation, day, 24-hour time and year, separated
                            // by single spaces. If parsing fails, hasDTLastConn is false and this
                            // line writes no LastConnection.
                            bool hasDTLastConn = DateTime.TryParseExact(lastConnection, "ddd MMM d H:mm:ss yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dtLastConn);
                            //Note: IP addresses and names must be unique

                            //First try matching by BOTH Ipaddress and certid
                            bool ipOrLocUpdated = false;
                            // First match is on the same IP and the same certificate. The record
                            // is renamed to the certificate id if needed. LastConnection and
                            // ExternalIP change only when the logged time is later than the stored
                            // one, so an older log line cannot roll them back.
                            LocalServer ls = servers.Where(s => s.IpAddress == ipAddress && s.CertificateId == certId).FirstOrDefault();
                            if (ls != null)
                            {
                                if (ls.Name != certId)
                                {
                                    log.Warn("Renamed server to match certificate, from: " + ls.Name + " to " + certId);
                                    ls.Name = certId;
                                    requiresSubmit = true;
                                }
                                if (hasDTLastConn)
                                {
                                    if (ls.LastConnection == null || dtLastConn > ls.LastConnection)
                                    {
                                        ls.LastConnection = dtLastConn;
                                        if (ls.ExternalIP != ip_port)
                                        {
                                            ls.ExternalIP = ip_port;
                                            ipOrLocUpdated = true;
                                        }
                                        requiresSubmit = true;
                                    }
                                }

                            }

                            //Next, try to match by cert id
                            if (ls == null)
                            {
                                // Second match is on the same certificate with a different IP. The
                                // record takes the new VPN IP and external address and is renamed
                                // to the certificate id. LastConnection is not touched on this
                                // path.
                                ls = servers.Where(s => s.CertificateId == certId).FirstOrDefault();
                                if (ls != null)
                                {
                                    if (ls.Name != certId)
                                    {
                                        log.Warn("Renamed server to match certificate, from: " + ls.Name + " to " + certId);
                                        ls.Name = certId;
                                        requiresSubmit = true;
                                    }
                                    //assume the ip address updated.
                                    ls.IpAddress = ipAddress;
                                    requiresSubmit = true;
                                    log.Warn("Found a new ipAddress for a previous certificate. " + certId + " is now " + ipAddress);
                                    if (ls.ExternalIP != ip_port)
                                    {
                                        ls.ExternalIP = ip_port;
                                        ipOrLocUpdated = true;
                                    }
                                }
                            }

                            //Next try to match by IP (this should work...)
                            if (ls == null) //try matching by IP only
                            {
                                // Third match is on an IP that belongs to a record with another
                                // certificate. That record keeps its row but loses its IpAddress,
                                // and ls goes back to null so a new record is inserted below.
                                ls = servers.Where(s => s.IpAddress == ipAddress).FirstOrDefault();
                                if (ls != null) //ip address is the same but cert is different... weird
                                {
                                    ls.IpAddress = null; //don't remove the server - but reset the IP address to get it out of the way.
                                    requiresSubmit = true;
                                    log.Warn("Found that another server has taken ipAddress: " + ipAddress + " - removing it from " + certId);
                                    ls = null; //we'll insert a new record
                                }
                                //if ls is null now  this is a totally new one - insert it.
                            }
                            if (ls == null) //try matching by name only
                            {
                                // Fourth match is an existing record already named with this
                                // certificate id. It is renamed with an "(OLD?)" suffix, e.g.
                                // "SRV1" becomes "SRV1(OLD?)", before a new record with that name
                                // is inserted.
                                ls = servers.Where(s => s.Name == certId).FirstOrDefault();
                                if (ls != null) //cert is the same but IP is different... weird
                                {
                                    log.Warn("Found that a new VPN certificate has the same name as an existing (non vpn?) server name - renaming server " + certId);
                                    requiresSubmit = true;
                                    //Since our server list is 'server' only, there might be other servers with the name we tried to lookup.
                                    ls.Name = ls.Name + "(OLD?)"; //safety catch to avoid name conflict on submit - but ultimately mostly useless as there is no ip address
                                    ls = null; //we'll insert a new record
                                }
                                //if ls is null now  this is a totally new one - insert it.
                            }


                            // No match remained, so a new "VPN" record is queued for insert with
                            // the certificate id as both its name and its certificate. It is
                            // counted in the return value.
                            if (ls == null)
                            {
                                //new server
                                ls = new LocalServer() { Name = certId, IpAddress = ipAddress, CertificateId = certId, WebserviceInstallation = "LocalRevitWebServices", ExternalIP = ip_port, ConnectionType = "VPN" };
                                if (hasDTLastConn)
                                {
                                    ls.LastConnection = dtLastConn;
                                }
                                context.LocalServers.InsertOnSubmit(ls);
                                numNewServers++;
                                requiresSubmit = true;
                                ipOrLocUpdated = true;
                                log.Warn("Found new server: " + ls);
                            }

                            //update geo information if the external ip address changes, not just when it is new.
                            if (ipOrLocUpdated)
                            {
                                // Runs when the external address changed on the first two paths or
                                // the record is new. Its result does not decide whether to submit,
                                // since requiresSubmit is already true on each of those paths.
                                updateServerLocation(ls);
                            }
                        }
                    }
                    pos++;
                }
                // One SubmitChanges covers every rename, IP change and insert from the whole file,
                // so a failure affects all of them together.
                if (requiresSubmit)
                {
                    try
                    {
                        context.SubmitChanges(ConflictMode.ContinueOnConflict);
                    }
                    catch (ChangeConflictException ex)
                    {
                        var updateError = ex.Message;
                        log.Error("Concurrency error when submitting local server changes", ex);
                        log.Error("The following objects are in conflict:");
                        // Any conflicts logged
                        foreach (ObjectChangeConflict occ in context.ChangeConflicts)
                        {
                            log.Error("  - " + occ.Object.ToString());
                        }
                        // resolve errors by forcing the db values:
                        foreach (ObjectChangeConflict occ in context.ChangeConflicts)
                        {
                            occ.Resolve();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception when submitting changes!", ex);
                    }
                }
            }
            return numNewServers;

        }

        private bool updateServerLocation(LocalServer server)
        {
            // Geolocation is on unless the "GeoLocate Servers" setting turns it off. The setting
            // defaults to true.
            if (!_settings.GetBool("GeoLocate Servers", true))
            {
                log.Debug("Geolocation is configured to be OFF");
                return false;
            }
            if (server == null) return false;

            // An empty external address clears all three location fields but returns false, so
            // callers do not count it as a change to save.
            if (string.IsNullOrEmpty(server.ExternalIP))
            {
                server.Location = null;
                server.Longitude = null;
                server.Latitude = null;
                log.Debug("Unable to update location for: " + server.Name + " - external IP is empty!");
                return false;//nothing to do!
            }
            if (_numGeolocateErrors > MAX_GEOLOCATE_ERRORS)
            {
                log.Debug("Not going to try to geolocate again! We get it!");
                return false;
            }

            // Addresses starting with these prefixes are marked "(internal?)" without a lookup and
            // are always reported as changed.
            if (server.ExternalIP.StartsWith("192.168") ||
                server.ExternalIP.StartsWith("10.") ||
                server.ExternalIP.StartsWith("172."))
            {
                server.Location = "(internal?)";
                server.Longitude = null;
                server.Latitude = null;
                return true;
            }
            try
            {
                string oldLocation = server.Location;
                IPGeoInfo ipInfo = NetworkUtilities.GeoLocateIP(server.ExternalIP);
                server.Latitude = (double)ipInfo.Latitude;
                server.Longitude = (double)ipInfo.Longitude;
                // The location is built as "City,State,Country" with double quotes removed. For
                // example, "Springfield", "Ohio" and "United States" give "Springfield,Ohio,United
                // States", and a "?" is appended when CityConfidence is below 75.
                server.Location = (ipInfo.City + "," + ipInfo.StateName + "," + ipInfo.CountryName).Replace("\"", "");
                if (ipInfo.CityConfidence < 75)
                {
                    server.Location += "?";
                }
                if (string.IsNullOrEmpty(oldLocation) == false && oldLocation != server.Location)
                {
                    log.Warn("The location of local server: " + server.Name + "/" + server.CertificateId + " has changed." + Environment.NewLine + "Old Location: " + oldLocation + "  New Location: " + server.Location);
                }
                log.Info("Server GeoLocation: " + server.Name + " Location: " + server.Location);
                // A success resets the failure count, so only consecutive failures lead to giving
                // up.
                _numGeolocateErrors = 0;
                // Returns true only when the location text differs from what was stored. A lookup
                // that yields the same text returns false even if the coordinates moved.
                if (server.Location == oldLocation)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Worked trace: failures one to three each log a warning. The fourth makes the
                // count 4, which exceeds 3, so it logs an error and every later call returns
                // early.
                _numGeolocateErrors++;
                if (_numGeolocateErrors > MAX_GEOLOCATE_ERRORS)
                {
                    log.Error("Unable to update local server geolocation info for: " + server.ExternalIP + ". Giving up after " + _numGeolocateErrors.ToString() + " errors", ex);
                }
                else
                {
                    log.Warn("Exception while updating local server geographic info for:" + server.ExternalIP + ": " + ex.GetType().Name + ": " + ex.Message);
                }
            }
            return false;
        }

        private string findVPNstatusFile()
        {
            // Looks under Program Files first and falls back to the 32-bit Program Files folder
            // when no OpenVPN folder is there. The fallback folder's existence is not checked.
            string openVPNPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "OpenVPN");
            if (!Directory.Exists(openVPNPath))
            {
                openVPNPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "OpenVPN");
            }


            // An "Open VPN Path" setting replaces the detected folder. The file is then expected
            // at <folder>\config\openvpn-status.log.
            string logFullName = Path.Combine(_settings.Get("Open VPN Path", openVPNPath), "config","openvpn-status.log");
            if (!File.Exists(logFullName))
            {
                log.Debug("The vpn status log file does not exist: " + logFullName);
                return string.Empty;
            }
            FileInfo fileInfo = new FileInfo(logFullName);
            TimeSpan timeSinceLastUpdate = DateTime.Now - fileInfo.LastWriteTime;
            return logFullName;

        }

        /// <summary>
        /// Reads every line through a stream opened with shared read-write access. Returns null
        /// when the file has no lines.
        /// </summary>
        private string[] getFileLines(string filename)
        {
            List<string> result = new List<string>();
            // FileShare.ReadWrite lets the file be opened while another process holds it open for
            // writing. Asking for Read access needs only read permission on the file.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs)) //specify FileAccess
                {
                    bool doneReading = false;
                    while (!doneReading)
                    {
                        string line = sr.ReadLine();
                        if (line == null)
                        {
                            doneReading = true;
                            continue;
                        }
                        result.Add(line);
                    }
                }
            }
            return result.Count == 0 ? null : result.ToArray();
        }
    }
}
