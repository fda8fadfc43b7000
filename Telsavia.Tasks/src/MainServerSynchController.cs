/*
 * Reads server-location settings from the database once, when the controller is constructed, and
 * decides whether this machine is the main server. It then pushes every local project to the main
 * server's RemoteProjects REST endpoint. The constructor calls initialize, which fills
 * _mainServer, _thisServer and the SSL flags; Synchronize later uses them through synchProjects.
 * synchProjects first asks getRESTClient for a client. That method probes the endpoint with a GET,
 * may switch to HTTPS, and returns null when it gives up, which stops the synch. Every request
 * carries a Token header built from a key and the current UTC hour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Dalrafen.Tasks.Helpers;
using Newtonsoft.Json;
using System.Net;
using System.Reflection;
using Telsavia.Tasks.Objects;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Settings are read only in the constructor, so a new instance is needed to pick up changed
    /// settings.
    /// </summary>
    class MainServerSynchController
    {
        /// <summary>
        /// Static, so it is shared by every instance of this class in the process. initialize sets
        /// it only in the main-server branch, and getRESTClient can also set it to true.
        /// </summary>
        static bool _mainServerIsSSL = false;
        private readonly string _connStr;
        /// <summary>
        /// Host name, without a scheme, of the server that receives projects. It is upper-cased and
        /// trimmed when taken from the MAIN SERVER LOCATION setting; otherwise it is the public
        /// name or machine name as stored.
        /// </summary>
        private String _mainServer = null;
        /// <summary>
        /// Name this server reports in the request path and in each RemoteProject; initialize
        /// overwrites this initial value.
        /// </summary>
        String _thisServer = Environment.MachineName;
        /// <summary>
        /// Sent with each project as UseSecureRequests. Unlike _mainServerIsSSL it is per instance
        /// and only ever set from the USE SSL setting.
        /// </summary>
        private Boolean _thisServerSSL = false;
        /// <summary>
        /// True when the main-server location is missing, empty, LOCALHOST, this machine's name or
        /// this server's public name.
        /// </summary>
        public bool IsMainServer { get; private set; }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MainServerSynchController(String connStr)
        {
            _connStr = connStr;
            // initialize runs here so that Synchronize can rely on every field already being set.
            initialize();
        }

        public void Synchronize()
        {
            synchProjects();
        }

        private void initialize()
        {
            using (TaskDataClassesDataContext coDb = new TaskDataClassesDataContext(_connStr))
            {             
                // Names are compared after upper-casing the stored name; when several rows match,
                // the first one wins.
                SystemSetting mainServerSetting = coDb.SystemSettings.FirstOrDefault(s => s.Name.ToUpper() == "MAIN SERVER LOCATION");
                SystemSetting serverPublicNameSetting = coDb.SystemSettings.FirstOrDefault(s => s.Name.ToUpper() == "SERVER PUBLIC NAME");
                SystemSetting useSSL = coDb.SystemSettings.FirstOrDefault(s => s.Name.ToUpper() == "USE SSL");

                // The default is main server; only the branch below can clear it.
                IsMainServer = true;
                if (mainServerSetting != null && !String.IsNullOrEmpty(mainServerSetting.Value))
                {
                    // Upper-cased so the comparisons below ignore case; the same upper-cased,
                    // trimmed value becomes _mainServer.
                    String thisServer = mainServerSetting.Value.ToUpper().Trim();
                    // Another machine counts as main server only if the location names neither
                    // localhost, this machine, nor the public name. Example: location "srv01 " on
                    // machine SRV02 with no public name gives _mainServer SRV01 and IsMainServer
                    // false. With public name "Srv01", the same location falls through to the
                    // self-synch branch.
                    if (thisServer != "LOCALHOST" && thisServer != Environment.MachineName.ToUpper()
                        && (serverPublicNameSetting == null || serverPublicNameSetting.Value == null ||  serverPublicNameSetting.Value.ToUpper() != thisServer))
                    {
                        _log.Info("NOTE: The main server for projects is: "
                                          + thisServer + " - we will synchronize.");
                        IsMainServer = false;
                        _mainServer = thisServer;
                    } 
                }
                // Reached when no remote main server was found; the controller then synchronizes
                // with itself under its public name or machine name.
                if (_mainServer == null)
                {
                    //This instance assumes it is the main server.
                    String publicName = (serverPublicNameSetting != null && !String.IsNullOrEmpty(serverPublicNameSetting.Value)) ? serverPublicNameSetting.Value : Environment.MachineName;
                    _log.Info("This server is the main server for projects. Will synchronize with itself (" + publicName + ")");
                    IsMainServer = true;
                    _mainServer = publicName;
                    // Only in this branch does USE SSL choose the scheme for reaching the main
                    // server; TRUE and YES count as on, in any case. For a remote main server the
                    // scheme starts as whatever the shared static flag already holds.
                    if (useSSL != null && useSSL.Value != null)
                        _mainServerIsSSL = useSSL.Value.ToUpper() == "TRUE" || useSSL.Value.ToUpper() == "YES" || useSSL.Value.ToUpper() == Boolean.TrueString.ToUpper();
                }

                // The public name, when set, overrides the machine name as the identity sent to
                // the main server.
                _thisServer = Environment.MachineName;
                if (serverPublicNameSetting != null && !String.IsNullOrEmpty(serverPublicNameSetting.Value))
                {
                    _thisServer = serverPublicNameSetting.Value;
                }

                // Any other value, such as FALSE or NO, leaves _thisServerSSL false.
                if (useSSL != null && !String.IsNullOrEmpty(useSSL.Value))
                {
                    _thisServerSSL = useSSL.Value.ToUpper() == "YES" || useSSL.Value.ToUpper() == "TRUE" || useSSL.Value.ToUpper() == Boolean.TrueString.ToUpper();
                }
            }
        }

        private void synchProjects()
        {
            _log.Info("Starting main server Project Synch with " + _mainServer);
            
            // The connection probe runs before any database work, so an unreachable main server
            // never triggers the project query.
            var restClient = getRESTClient();
            if (restClient == null)
            {
                _log.Info("Unable to continue with main server Project Synch.");
                return;
            }
            
            List<RemoteProject> projects = new List<RemoteProject>();
            using (TaskDataClassesDataContext coDb = new TaskDataClassesDataContext(_connStr))
            {
                // Every project is sent, active or not; the Offices lookup runs one query per
                // project that has an OfficeId.
                foreach (Project dbProj in coDb.Projects)
                {
                    // Stays empty when the project has no office or its OfficeId matches no Office
                    // row.
                    String officeName = "";
                    if (dbProj.OfficeId != null) 
                    {
                        Office o = coDb.Offices.FirstOrDefault(x => x.Id == dbProj.OfficeId.Value);
                        if (o != null)
                            officeName = o.Name;
                    }

                    // DateCreated must be non-null here. Calling .Value on a null value throws
                    // InvalidOperationException, which ends synchProjects before anything is sent.
                    RemoteProject proj = new RemoteProject
                    {
                        Active = dbProj.Active,
                        CentralServerName = _thisServer,
                        DateCreated = dbProj.DateCreated.Value,
                        ExternalId = dbProj.ExternalId,
                        Name = dbProj.Name,
                        Number = dbProj.Number,
                        Office = officeName,
                        ProjectType = dbProj.RevitServerVersion,
                        UseSecureRequests = _thisServerSSL
                    };                                     

                    projects.Add(proj);
                }
            }

            _log.Info("Sending " + projects.Count.ToString() + " projects to main server  " + _mainServer);
            // The whole list goes in one POST to a path keyed by this server's name, the same path
            // getRESTClient probed with GET.
            var request = new RestRequest("/CentralServerWebServices/REST/" + _thisServer + "/RemoteProjects", Method.POST);
            // A fresh token is built for each request, so it reflects the UTC hour at send time.
            request.AddHeader("Token", generateServiceToken());

            request.AddJsonBody(projects);             
            var response = restClient.Execute(request);

            // Only 200 and 201 count as success. Any other status, including 0 when no response
            // arrived, is logged as an error, and the completion line is still logged.
            if(response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created) {
                _log.Debug("Main Server RemoteProjects Response: " + response.StatusCode);
            } else {
                _log.Error("Unable to synchronize RemoteProjects with " + _mainServer + " Code: " + response.StatusCode);
            }

            _log.Info("Synch Projects: Completed.");
        }

        private RestClient getRESTClient()
        { 
            string baseUrl = "http" + (_mainServerIsSSL ? "s" : "") + "://" + _mainServer;
            RestClient client = new RestClient(baseUrl);

            //test with a GET and proceed from there.
            var testConnection = new RestRequest("/CentralServerWebServices/REST/" + _thisServer + "/RemoteProjects", Method.GET);
            testConnection.AddHeader("Token", generateServiceToken());
            try
            {
                _log.Debug("Testing main server Connection: " + baseUrl + "/" + testConnection.Resource);
                // A transport error surfaces as ErrorException; rethrowing it sends control to the
                // HTTPS retry in the catch block.
                var projectIdTest = client.Execute<List<RemoteProject>>(testConnection);
                if (projectIdTest.ErrorException != null)
                {
                    throw projectIdTest.ErrorException;
                }
                else
                {
                    // A non-OK status is only logged; the HTTP client is still returned, so
                    // synchProjects still attempts its POST.
                    if (projectIdTest.StatusCode == HttpStatusCode.OK)
                    {
                        _log.Debug("Found " + projectIdTest.Data.Count + " existing remote projects for " + _thisServer);
                    }
                    else
                    {
                        _log.Info("Encountered issue while trying to check connection to main server : " + _mainServer + " Code:  " + projectIdTest.StatusCode);
                    }
                }

                return client; //If we made it this far, all is OK.                 
            }
            catch (Exception e)
            {
                // Only one retry happens. When HTTPS was already in use, the error is logged and
                // null is returned, which stops synchProjects.
                if (!_mainServerIsSSL)
                {
                    //Try again with HTTPS this time...
                    
                    _log.Info("Retrying connection to " + _mainServer + " with SSL...");
                    String httpsUrl = "https://" + _mainServer;
                    RestClient httpsClient = new RestClient(httpsUrl);

                    // The same request object, with its original token, is reused against the
                    // HTTPS base URL; no exception handling wraps this second call.
                    IRestResponse<List<RemoteProject>> projectIdTest = httpsClient.Execute<List<RemoteProject>>(testConnection);
                    if (projectIdTest.StatusCode == HttpStatusCode.OK)
                    {
                        _log.Debug("Found " + projectIdTest.Data.Count + " existing remote projects for " + _thisServer);
                        // Setting the static flag makes later getRESTClient calls in this process
                        // start with HTTPS.
                        _mainServerIsSSL = true;
                    }
                    else
                    {
                        _log.Info("Encountered issue while trying to check connection to main server : " + _mainServer + " Code:  " + projectIdTest.StatusCode);
                    }


                    // The HTTPS client is returned even when the retry did not get OK, so
                    // synchProjects still attempts its POST.
                    return httpsClient;
                }
                else
                {
                    _log.Error("Main Server Projects Synch: Encountered an error, but had already tried switching to SSL: ", e);
                }                              
                
            }

            return null;
        }

        /// <summary>
        /// The token hashes the key plus the UTC time as two-digit day, two-digit month, four-digit
        /// year and 12-hour hour, with "Telsavia" as the second argument. Both ends must agree on the
        /// hour. 02:00 and 14:00 UTC on the same day produce the same suffix.
        /// </summary>
        private string generateServiceToken()
        {
            string authKey = "YOUR_SERVICE_AUTH_KEY";

            // Converted to UTC so that servers in different time zones compute the same date and
            // hour.
            DateTime dt = DateTime.Now;
            dt = dt.ToUniversalTime();

            return EncryptionHelper.HashToReadable(authKey + dt.ToString("ddMMyyyyhh"), "Telsavia");
        }



    }
}
