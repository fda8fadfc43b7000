/*
 * Builds RevitServer objects that describe a server. GetCentralServer only wraps this machine's
 * name and the artifact path. GetLocalServer derives two web service URLs from the address and
 * location and pings the address. If the ping answers, it asks the server's RevitServices endpoint
 * for details and its CacheServices endpoint for each version's cached models, and copies the
 * results onto the object. A blank address, no ping reply or a service error still returns the
 * object, with the given name and ServerAvailable false. Fields filled in before a service error
 * keep their values.
 */
using AdministratorConsole.Core.DataAccess.LocalAdministratorWebServices;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.ServiceModel;

namespace AdministratorConsole.Core.DataAccess.Factories
{
    public static class ServerFactory
    {
        /// <summary>
        /// This static logger serves both the factory methods and Ping.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets the central server
        /// </summary>
        /// <param name="projectArtifactPath"></param>
        /// <returns></returns>
        public static RevitServer GetCentralServer(string projectArtifactPath)
        {
            // The central server is always named after the machine running this code. No network
            // call is made.
            return new RevitServer(Environment.MachineName, projectArtifactPath);
        }

        /// <summary>
        /// Gets the revit server
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="serverIpAddress"></param>
        /// <param name="webserviceLocation"></param>
        /// <param name="projectArtifactPath"></param>
        /// <returns></returns>
        public static RevitServer GetLocalServer(string serverName, string serverIpAddress, string webserviceLocation, string projectArtifactPath)
        {
            var cacheServiceUrl = "http://" + serverIpAddress + "/" + webserviceLocation + "/CacheServices.asmx";

            _Log.Info("GetLocalServer(): Getting cache service url - " + cacheServiceUrl);

            //Create revit server object and store server name.
            RevitServer rServer = new RevitServer(serverName, projectArtifactPath, cacheServiceUrl);
            rServer.ServerName = serverName;
            // The address is added before it is checked, so a null or blank value still ends up in
            // IpAddresses.
            rServer.IpAddresses.Add(serverIpAddress);

            // An empty or whitespace-only address skips all network work, and the server is marked
            // unavailable.
            if (serverIpAddress != null && serverIpAddress.Trim().Length > 0)
            {
                // The ping, with a 500 ms timeout, weeds out unreachable hosts quickly, before any
                // SOAP call with its longer timeouts.
                if (Ping(serverIpAddress))
                {
                    var endpoint = new EndpointAddress(@"http://" + serverIpAddress + "/" + webserviceLocation + "/RevitServices.asmx");
                    RevitServicesSoapClient client;

                    // Both SOAP clients share this binding. It uses no transport security, and
                    // each open, send, receive and close step has a 10-second limit.
                    var httpBinding = new BasicHttpBinding(BasicHttpSecurityMode.None)
                    {
                        Name = "LocalServerBinding",
                        OpenTimeout = TimeSpan.FromSeconds(10),
                        CloseTimeout = TimeSpan.FromSeconds(10),
                        SendTimeout = TimeSpan.FromSeconds(10),
                        ReceiveTimeout = TimeSpan.FromSeconds(10),
                        AllowCookies = false,
                        BypassProxyOnLocal = false
                    };

                    client = new RevitServicesSoapClient(httpBinding, endpoint);

                    var cacheEndpoint = new EndpointAddress(cacheServiceUrl);

                    RevitCacheServices.CacheServicesSoapClient cacheClient = null;
                    cacheClient = new RevitCacheServices.CacheServicesSoapClient(httpBinding, cacheEndpoint);

                    try
                    {
                        // If this call throws, the outer catch marks the server unavailable.
                        // Fields already copied from the reply keep their values.
                        LocalServer2013 localServer = client.GetServerDetails2013();
                        rServer.Id = localServer.Id;
                        rServer.ServerName = localServer.ServerName;
                        rServer.LastRebooted = localServer.LastRebooted;
                        rServer.AssemblyVersion = localServer.AssemblyVersion;
                        rServer.OsVersion = localServer.OsVersion;
                        rServer.RevitCentralServer = localServer.RevitCentralServer;

                        // Each version is recorded first. Then its cached models are requested by
                        // version.Value, with this machine's name passed as the caller.
                        foreach (var version in localServer.RevitServerVersions)
                        {
                            rServer.AddServerVersion(new Core.Models.DB.RevitServerVersion(version.Value, version.Name, version.CacheSize));

                            try
                            {
                                // This is the newer call. Any exception from it, not only a
                                // missing method, switches to GetCachedFiles for this version.
                                foreach (var revitModel in cacheClient.GetCachedModels(version.Value, Environment.MachineName))
                                {
                                    rServer.AddModelToCache(new Core.Models.DB.CachedModel(revitModel.Guid, revitModel.ModelSize, revitModel.LastUpdated));
                                }
                            }
                            catch (Exception)
                            {
                                _Log.Info(serverIpAddress + " does not have the newer GetCachedModels method. Reverting to GetCachedFiles");
                                // The fallback has no catch of its own. An error here reaches the
                                // outer catch, which marks the whole server unavailable and keeps
                                // the versions and models added so far.
                                foreach (string file in cacheClient.GetCachedFiles(version.Value, Environment.MachineName))
                                {
                                    // GetCachedFiles gives only file names, so each entry gets
                                    // size -1 and no last-updated time.
                                    rServer.AddModelToCache(new Core.Models.DB.CachedModel(file, -1, null));
                                }
                            }
                        }

                        // Each drive from the reply is copied into a model ServerDrive with its
                        // name and space figures.
                        foreach (var drive in localServer.ServerDrives)
                        {
                            var serverDrive = new Core.Models.DB.ServerDrive();
                            serverDrive.Name = drive.Name;
                            serverDrive.FreeSpace = drive.FreeSpace;
                            serverDrive.TotalSpace = drive.TotalSpace;

                            rServer.AddServerDrive(serverDrive);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This is logged at Info level. The name is set back to the caller's value
                        // because the service reply may already have replaced it.
                        _Log.Info("GetLocalServer(" + serverName + ", " + serverIpAddress + ", " + webserviceLocation + "): Unable to load server.", ex);
                        rServer.ServerName = serverName;
                        rServer.ServerAvailable = false;
                    }
                }
                else
                {
                    rServer.ServerName = serverName;
                    rServer.ServerAvailable = false;
                }
            }
            else
            {
                rServer.ServerName = serverName;
                rServer.ServerAvailable = false;
            }
            return rServer;
        }

        /// <summary>
        /// Pings an ipAddress
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        private static bool Ping(string ipAddress)
        {
            // Used only by GetLocalServer. It returns true just for a successful reply and logs
            // the reason for every failure.
            System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
            System.Net.NetworkInformation.PingReply reply = null;

            System.Net.NetworkInformation.PingOptions pingOptions = new System.Net.NetworkInformation.PingOptions();
            // DontFragment makes the ping packet go out whole rather than split.
            pingOptions.DontFragment = true;

            // Create a buffer of 32 bytes of data to be transmitted.
            string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);

            // The timeout is in milliseconds, and it bounds how long GetLocalServer waits on an
            // unreachable host.
            int pingtimeout = 500;

            try
            {
                // Send can throw, for example when the host name cannot be resolved. That case is
                // logged and counts as unreachable.
                reply = myPing.Send(ipAddress, pingtimeout, buffer, pingOptions);
            }
            catch (Exception ex)
            {
                _Log.Info("Unable to ping address: " + ipAddress + " / Exception: " + ex.GetType().Name + ": " + ex.Message);
                return false;
            }

            // Only IPStatus.Success counts. A timeout or any other status is logged with its value
            // and returns false.
            if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
            {
                return true;
            }
            else
            {
                _Log.Info("Unable to ping address: " + ipAddress + " Status=" + reply.Status);
                return false;
            }
        }
    }
}
