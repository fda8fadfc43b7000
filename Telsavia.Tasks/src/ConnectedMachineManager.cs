/*
 * Keeps the LocalServers table in step with machines that reach this host. Poll first reads a VPN
 * status log, matching each connected client to a stored server by virtual address and certificate
 * name, and updating, renaming or inserting records as needed. It then fills in missing locations
 * for LAN servers that have an external IP. Each pass opens its own data context from the stored
 * connection string and submits only if something changed. Location lookups go through
 * updateServerLocation, which keeps a count of consecutive failures on the instance so that
 * repeated geolocation errors stop further lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Linq;
using System.Globalization;
using System.IO;
using Telsavia.Tasks.DataAccess;
using Newtonsoft.Json.Linq;

namespace Telsavia.Tasks
{
    internal class ConnectedMachineManager
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// With the value 3, lookups stop after the fourth consecutive failure. The counter resets
        /// only on a successful lookup, and none are tried once the limit is passed, so geolocation
        /// stays off for the rest of this instance's life.
        /// </summary>
        private const int MAX_GEOLOCATE_ERRORS = 3;

        public enum RequiresRegistrationEnum { Unknown, Yes, No };

        /// <summary>
        /// Counts consecutive geolocation failures: it is incremented in updateServerLocation's
        /// catch block and reset to zero after any successful lookup.
        /// </summary>
        private int                _numGeolocateErrors = 0;

        private Settings               _settings;
        private string                 _connStr;

        /// <summary>
        /// A connection string is kept rather than a data context, so each poll pass opens and
        /// disposes its own context.
        /// </summary>
        internal ConnectedMachineManager(string connStr, Settings settings)
        {
            _connStr = connStr;
            RequiresRegistration = RequiresRegistrationEnum.Unknown;
            IsRegistered = false;
            _settings = settings;
        }

        internal RequiresRegistrationEnum            RequiresRegistration { get; private set; }
        internal bool                                IsRegistered { get; private set; }

        /// <summary>
        /// Polls the status of the machines connected via VPN and of the LAN servers
        /// </summary>
        internal void Poll()
        {
            // Each pass has its own context and its own submit, so a failed save in one pass does
            // not discard the other pass's changes.
            pollVPNstatus();
            updateLANServers();
        }

        private void updateLANServers()
        {
            log.Debug("Updating LAN Servers");

            using (var ctx = new TaskDataClassesDataContext(_connStr))
            {
                // Only LAN entries are handled here; VPN entries get their location set by
                // pollVPNstatus whenever their external address is written.
                var lanServers = ctx.LocalServers.Where(s => s.ConnectionType == "LAN").ToList();

                bool needSubmit = false;

                foreach (var server in lanServers)
                {
                    if (server.ExternalIP != null)
                    {
                        // Servers that already have a location are skipped. If a lookup fails,
                        // Location stays null and the server is tried again on the next poll.
                        if (server.Location == null)
                        {
                            log.Debug("Updating location for server: " + server.Name);
                            // updateServerLocation returns true only when it wrote location data
                            // worth saving, so the submit below runs only in that case.
                            if (updateServerLocation(server))
                            {
                                needSubmit = true;
                            }
                        }
                    }
                }

                if (needSubmit)
                {
                    try
                    {
                        // With ContinueOnConflict every changed row is attempted before the
                        // conflict exception is thrown, so the log below can list all the
                        // conflicting rows rather than just the first.
                        ctx.SubmitChanges(ConflictMode.ContinueOnConflict);
                    }
                    catch (ChangeConflictException cex)
                    {
                        var ignoreit = cex.Message;
                        log.Error("Concurrency error when submitting local server changes", cex);
                        log.Error("The following objects are in conflict:");
                        foreach (var c in ctx.ChangeConflicts)
                        {
                            log.Error("  - " + c.Object.ToString());
                        }
                        // Resolve with no argument uses LINQ to SQL's default refresh mode, which
                        // keeps the current values. No further submit follows before the context
                        // is disposed.
                        foreach (var c in ctx.ChangeConflicts)
                        {
                            c.Resolve();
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
        /// Called on a regular basis to update the VPN status of connected machines
        /// </summary>
        /// <returns>number of newly added servers</returns>
        private int pollVPNstatus()
        {
            // Returns how many new server records were queued for insert; every other change only
            // sets the changed flag that drives the single submit at the end.
            int numAdded = 0;

            var filename = findVPNstatusFile();
            // findVPNstatusFile returns string.Empty when there is no status log, so nothing is
            // read and nothing changes.
            if (filename == string.Empty)
            {
                return 0;
            }

            using (var ctx = new TaskDataClassesDataContext(_connStr))
            {
                // All servers are loaded once, and each match below searches this in-memory list
                // rather than querying per row.
                var localServers = ctx.LocalServers.ToList();

                var lines = getFileLines(filename);
                // getFileLines returns null for a file with no lines, so both null and an empty
                // array mean no connected clients.
                if (lines == null || lines.Length == 0)
                {
                    log.Info("VPN status log file is empty. No machines currently connected via VPN.");
                    return 0;
                }

                // Client rows are read only between this exact header line and the GLOBAL STATS
                // line. Lines before the header are skipped, and a file that has the header but no
                // END line is read to its last line.
                const string START   = "Virtual Address,Common Name,Real Address,Last Ref";
                const string END     = "GLOBAL STATS";

                bool done = false;
                bool inCard = false;
                bool changed = false;
                int i = 0;

                // Walks the lines once. The header branch advances i itself, the END branch leaves
                // the loop without advancing, and every other line advances at the bottom.
                while (!done)
                {
                    if (i == lines.Length)
                    {
                        break;
                    }

                    var line = lines[i];
                    if (line == START)
                    {
                        inCard = true;
                        i++;
                        continue;
                    }

                    if (line == END)
                    {
                        done = true;
                        continue;
                    }

                    if (inCard)
                    {
                        var vals = line.Split(new [] {','});
                        // Rows that do not split into exactly four comma-separated fields are
                        // skipped.
                        if (vals != null && vals.Length == 4)
                        {
                          var virtualAddress  = vals[0];
                          var name            = vals[1];
                          var extip           = vals[2];
                          // The real address carries a port after a colon, and only the part
                          // before it is kept: "host:1194" becomes "host". With no colon, or a
                          // colon at index 0, the value is kept whole.
                          var idx = extip.IndexOf(':');
                          if (idx > 0)
                          {
                             extip = extip.Substring(0, idx);
                          }
                          var lastRefString  = vals[3];
                      
                          DateTime lastRef;
                          // The format expects abbreviated day and month names, an unpadded day,
                          // 24-hour time and a four-digit year. When parsing fails, dtParsed
                          // guards every use of lastRef. A known server then changes neither
                          // LastConnection nor ExternalIP, and a new server is inserted without
                          // LastConnection.
                          var dtParsed = DateTime.TryParseExact(lastRefString, "ddd MMM d H:mm:ss yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out lastRef);

                          // Set whenever ExternalIP is written or a record is inserted; it is the
                          // only trigger for a geolocation lookup during this pass.
                          bool addressUpdated = false;
                      
                          // is this a known server?
                            var server = localServers.Where(s => s.IpAddress == virtualAddress && s.CertificateId == name).FirstOrDefault();
                            // Matching is a cascade in which each step runs only while server is
                            // still null: virtual address plus certificate, then certificate
                            // alone, then a clash on the address, then a clash on the name, and
                            // finally an insert.
                            if (server != null)
                            {
                                if (server.Name != name)
                                {
                                    log.Warn("Renamed server to match certificate, from: " + server.Name + " to " + name);
                                    server.Name = name;
                                    changed = true;
                                }
                                if (dtParsed)
                                {
                                    // Only a strictly newer Last Ref moves LastConnection and may
                                    // replace the external IP. An older or equal row leaves the
                                    // record as it is.
                                    if (server.LastConnection == null || lastRef > server.LastConnection)
                                    {
                                        server.LastConnection = lastRef;
                                        if (server.ExternalIP != extip)
                                        {
                                            server.ExternalIP = extip;
                                            addressUpdated = true;
                                        }

                                        changed = true;
                                    }
                                }
                            }

                          if (server == null)
                          {
                              // is this an existing server, but the virutal address is different?   
                              server = localServers.Where(s => s.CertificateId == name).FirstOrDefault();
                              // The certificate is stored under another virtual address. The
                              // address is replaced and the external IP refreshed without checking
                              // the Last Ref time, and LastConnection is left unchanged.
                              if (server != null)
                              {
                                  if (server.Name != name)
                                  {
                                      log.Warn("Renamed server to match certificate, from: " + server.Name + " to " + name);
                                      server.Name = name;
                                      changed = true;
                                  }
                                  server.IpAddress = virtualAddress;
                                  changed = true;
                                  log.Warn("Found a new ipAddress for a previous certificate. " + name + " is now " + virtualAddress);
                                  if (server.ExternalIP != extip)
                                  {
                                      server.ExternalIP = extip;
                                      addressUpdated = true;
                                  }
                              }
                          }

                          if (server == null)
                          {
                              // has another server taken this ip address?
                              server = localServers.Where(s => s.IpAddress == virtualAddress).FirstOrDefault();
                              // The address belongs to a record with a different certificate. That
                              // record loses its IpAddress, and server is reset so the current row
                              // moves on to the name check.
                              if (server != null)
                              {
                                  server.IpAddress = null;
                                  changed = true;
                                  log.Warn("Found that another server has taken ipAddress: " + virtualAddress + " - removing it from " + name);
                                  server = null;
                              }
                          }

                          if (server == null)
                          {
                              // has A NEW CERTIFICATE been added for the same machine?
                              server = localServers.Where(s => s.Name == name).FirstOrDefault();
                              // A record already uses this certificate name as its Name but
                              // carries a different certificate. It is renamed, for example
                              // "build01" to "build01(OLD?)", so the record inserted below can
                              // take the name.
                              if (server != null)
                              {
                                  log.Warn("Found that a new VPN certificate has the same name as an existing (non vpn?) server name - renaming server " + name);
                                  changed = true;
                                  server.Name = server.Name + "(OLD?)";
                                  server = null;
                              }
                          }

                          if (server == null)
                          {
                              // New entries get VPN as their connection type and the certificate
                              // name as both Name and CertificateId.
                              server = new LocalServer
                                  {
                                      Name                       = name,
                                      IpAddress                  = virtualAddress,
                                      CertificateId              = name,
                                      WebserviceInstallation     = "LocalRevitWebServices",
                                      ExternalIP                 = extip,
                                      ConnectionType             = "VPN"
                                  };

                              if (dtParsed)
                              {
                                  server.LastConnection = lastRef;
                              }

                              ctx.LocalServers.InsertOnSubmit(server);

                              numAdded++;
                              changed = true;
                              addressUpdated = true;
                              log.Warn("Found new server: " + server);
                          }
                          // Geolocation runs before the final submit so the location fields it
                          // sets are saved in the same batch. Its return value is not needed,
                          // because changed is already true whenever addressUpdated is.
                          if (addressUpdated)
                          {
                              updateServerLocation(server);
                          }
                      }
                      
                    }

                    i++;
                }

                // update
                if (changed)
                {
                    try
                    {
                        ctx.SubmitChanges(ConflictMode.ContinueOnConflict);
                    }
                    catch (ChangeConflictException cex)
                    {
                        var ignoreit = cex.Message;
                        log.Error("Concurrency error when submitting local server changes", cex);
                        log.Error("The following objects are in conflict:");
                        foreach (var c in ctx.ChangeConflicts)
                        {
                            log.Error("  - " + c.Object.ToString());
                        }
                        foreach (var c in ctx.ChangeConflicts)
                        {
                            c.Resolve();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception when submitting changes!", ex);
                    }
                }
            }

            // Counts inserted records even when the submit above failed and was only logged.
            return numAdded;
        }

        /// <summary>
        /// Returns true when it wrote location fields that the caller should save. That is always
        /// the case for the private-looking prefixes. After a lookup it is true only when the
        /// Location text changed. It returns false when the lookup is skipped, when it fails, or
        /// when the lookup reproduced the old text.
        /// </summary>
        private bool updateServerLocation(LocalServer server)
        {
            // The setting defaults to true, so geolocation is on unless it is explicitly turned
            // off.
            if (_settings.GetBool("GeoLocate Servers", true) == false)
            {
                log.Debug("Geolocation is configured to be OFF");
                return false;
            }

            if (server == null)
            {
                return false;
            }

            // The location fields are cleared, yet false is returned, so the clearing is saved
            // only if the caller submits for some other reason.
            if (string.IsNullOrEmpty(server.ExternalIP))
            {
                server.Location = null;
                server.Longitude = null;
                server.Latitude = null;
                log.Debug("Unable to update location for: " + server.Name + " - external IP is empty!");
                return false;
            }

            if (_numGeolocateErrors > MAX_GEOLOCATE_ERRORS)
            {
                log.Debug("Not going to try to geolocate again! We get it!");
                return false;
            }

            // Addresses with these prefixes get a placeholder location and no lookup. True is
            // returned even when the placeholder was already stored.
            if (server.ExternalIP.StartsWith("192.168") || server.ExternalIP.StartsWith("10.") || server.ExternalIP.StartsWith("172."))
            {
                server.Location = "(internal?)";
                server.Longitude = null;
                server.Latitude = null;
                return true;
            }
            try
            {
                // Kept so that the comparisons below can decide both the warning and the return
                // value.
                var originalLocation = server.Location;
                var geoInfo = NetworkUtilities.GeoLocateIP(server.ExternalIP);
                server.Latitude = geoInfo.Latitude;
                server.Longitude = geoInfo.Longitude;
                // City, state and country are joined as "City,State,Country" with quotes removed.
                // A "?" is appended when city confidence is below 75, so a repeated low-confidence
                // result still equals the stored text.
                server.Location = geoInfo.City + "," + geoInfo.StateName + "," + geoInfo.CountryName;
                server.Location = server.Location.Replace("\"", "");
                if (geoInfo.CityConfidence < 75)
                {
                    server.Location += "?";
                }
                if (!string.IsNullOrEmpty(originalLocation) && originalLocation != server.Location)
                {
                    log.Warn("The location of local server: " + server.Name + "/" + server.CertificateId + " has changed." + Environment.NewLine + "Old Location: " + originalLocation + "  New Location: " + server.Location);                    
                }
                log.Info("Server GeoLocation: " + server.Name + " Location: " + server.Location);
                // Any successful lookup clears the failure streak, so only consecutive errors
                // count toward the limit.
                _numGeolocateErrors = 0;
                // Latitude and longitude were written anyway, but an unchanged Location text
                // returns false, so a change to the coordinates alone does not cause
                // updateLANServers to submit.
                if (server.Location == originalLocation)
                {
                    // no changes
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // The failure that passes the limit is logged once at Error level. Later calls
                // return early at the limit check and log only at Debug.
                _numGeolocateErrors++;
                if (_numGeolocateErrors > MAX_GEOLOCATE_ERRORS)
                {
                    log.Error("Unable to update local server geolocation info for: " + server.ExternalIP + ". Giving up after " + _numGeolocateErrors + " errors", e);
                }
                else
                {
                    log.Warn("Exception while updating local server geographic info for:" + server.ExternalIP + ": " + e.GetType().Name + ": " + e.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the full path of the status log, or string.Empty when no file exists there. The
        /// 64-bit Program Files folder is tried first and the x86 one when it has no such folder,
        /// and a configured "Open VPN Path" setting overrides both.
        /// </summary>
        private string findVPNstatusFile()
        {
            var openvpnFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "OpenVPN");
            if (!Directory.Exists(openvpnFolder))
            {
                openvpnFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "OpenVPN");
            }

            // need to protect oursevles from invalid Setting values!
            var vpnPath = _settings.Get("Open VPN Path", openvpnFolder);

            // The log is looked for in the config subfolder of the chosen install path.
            var vpnStatusFile = Path.Combine(vpnPath, "config", "openvpn-status.log");
            if (!System.IO.File.Exists(vpnStatusFile))
            {
                log.Debug("The vpn status log file does not exist: " + vpnStatusFile);
                return string.Empty;
            }

            var fi = new FileInfo(vpnStatusFile);
            var lastWriteTime = fi.LastWriteTime;
            var numDays = DateTime.Now.Subtract(lastWriteTime).TotalDays;

            return vpnStatusFile;
        }

        private string[] getFileLines(string filename)
        {

            var list = new List<string>();
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var sr = new StreamReader(fs))
                {
                    bool done = false;
                    while (!done)
                    {
                        string line = sr.ReadLine();
                        if (line == null)
                        {
                            done = true;
                        }
                        else
                        {
                            list.Add(line);
                        }
                    }
                }
            }

            // An empty file yields null rather than an empty array, which pollVPNstatus treats as
            // having no connected clients.
            if (list.Count == 0)
            {
                return null;
            }
            return list.ToArray();
        }
    }
}
