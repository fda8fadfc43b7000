/*
 * Sends this server's project list to a main server over REST. On construction it reads settings
 * to decide whether another host is the main server or whether this server syncs with itself under
 * its public name. Synchronize then tests the connection with a GET, retrying once over https, and
 * posts every local project as a RemoteProject. Each request carries a Token header hashed from a
 * fixed value and the current UTC hour. The main server's SSL flag is static, so an https switch
 * found by one instance carries over to later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.Tasks.Helpers;
using log4net;
using System.Reflection;
using RestSharp;
using System.Net;
using Telsavia.Tasks.Objects;

namespace Telsavia.Tasks
{
    class MainServerSynchController
    {
        private readonly string _connStr;

        public bool IsMainServer { get; private set; }

        private string _mainServer;
        private bool _thisServerSSL;
        /// <summary>
        /// Static, so all instances share it. It is set from "Use SSL" only when syncing with
        /// itself, and set to true after a successful https retry.
        /// </summary>
        private static bool _mainServerIsSSL = false;
        /// <summary>
        /// Used in request paths and as CentralServerName. initialize replaces it with "Server
        /// Public Name" when that setting is present.
        /// </summary>
        private string _thisServer = System.Environment.MachineName;

        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MainServerSynchController(string connStr)
        {
            _connStr = connStr;
            initialize();
        }

        public void Synchronize()
        {
            synchProjects();

        }

        /// <summary>
        /// Setting names are matched case-insensitively. This server syncs with another only when
        /// "Main Server Location" is set, is neither LOCALHOST nor this machine's name, and differs
        /// from "Server Public Name" where that is set. Otherwise it syncs with itself under its
        /// public name.
        /// </summary>
        private void initialize()
        {
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                // Worked example: a "Main Server Location" of " hq " becomes "HQ". On a machine
                // named NODE1 with no public name set, HQ becomes the main server and IsMainServer
                // turns false.
                var mainServer = context.SystemSettings.FirstOrDefault(s => s.Name.ToUpper() == "MAIN SERVER LOCATION");
                var thisServerName = context.SystemSettings.FirstOrDefault(s => s.Name.ToUpper() == "SERVER PUBLIC NAME");
                var thisServerSSL = context.SystemSettings.FirstOrDefault(s => s.Name.ToUpper() == "USE SSL");

                this.IsMainServer = true;

                if (mainServer != null && !string.IsNullOrEmpty(mainServer.Value))
                {
                    string mainServerName = mainServer.Value.ToUpper().Trim();
                    if (mainServerName != "LOCALHOST" && mainServerName != System.Environment.MachineName.ToUpper())
                    {
                       if (thisServerName == null || thisServerName.Value == null || thisServerName.Value.ToUpper() != mainServerName)
                        {
                            _log.Info("NOTE: The main server for projects is: " + mainServerName + " - we will synchronize.");
                            IsMainServer = false;
                            _mainServer = mainServerName;
                        }
                    }
                }
                // _mainServer is still null when the setting is blank, names LOCALHOST or this
                // machine, or equals the public name.
                if (_mainServer == null)
                {
                    //Sync projects with the central server if the 'Main Server Location' is blank
                    string selfName = (thisServerName != null && !string.IsNullOrEmpty(thisServerName.Value)) ? thisServerName.Value : System.Environment.MachineName;
                    _log.Info("This server is the main server for projects. Will syncrhonize with itself (" + selfName + ")");
                    this.IsMainServer = true;
                    _mainServer = selfName;
                    // "TRUE" and "YES" are accepted in any case. true.ToString().ToUpper() is also
                    // "TRUE".
                    _mainServerIsSSL = thisServerSSL != null && thisServerSSL.Value != null && (thisServerSSL.Value.ToUpper() == "TRUE" || thisServerSSL.Value.ToUpper() == "YES" || thisServerSSL.Value.ToUpper() == true.ToString().ToUpper());

                }

                _thisServer = Environment.MachineName;
                if (thisServerName != null && !string.IsNullOrEmpty(thisServerName.Value))
                { _thisServer = thisServerName.Value; }

                // _thisServerSSL tells the main server whether to use secure requests back to this
                // server. It stays false when "Use SSL" is missing or empty.
                if (thisServerSSL != null && !string.IsNullOrEmpty(thisServerSSL.Value))
                { _thisServerSSL = thisServerSSL.Value.ToUpper() == "YES" || thisServerSSL.Value.ToUpper() == "TRUE" || thisServerSSL.Value.ToUpper() == true.ToString().ToUpper(); }


            }
        }


        private void synchProjects()
        {
            _log.Info("Starting main server Project Synch with " + _mainServer);
            // getRESTClient returns null only when the test request threw while https was already
            // in use.
            RestClient restClient = getRESTClient();
            if (restClient == null)
            {
                _log.Info("Unable to continue with main server Project Synch.");
                return;
            }


            List<RemoteProject> remoteProjects = new List<RemoteProject>();
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                // Office names come from a separate query for each project that has an OfficeId. A
                // missing office leaves the name empty.
                foreach (var dbProj in context.Projects)
                {
                    string officeName = "";
                    if (dbProj.OfficeId.HasValue)
                    {
                        var office = context.Offices.FirstOrDefault(x => x.Id == dbProj.OfficeId.Value);
                        if (office != null)
                        {
                            officeName = office.Name;
                        }
                    }
                    var newRP = new RemoteProject()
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
                    remoteProjects.Add(newRP);
                }
            }

            _log.Info("Sending " + remoteProjects.Count.ToString() + " projects to main server  " + _mainServer);

            // Uses the same path as the GET test, this time with POST. OK and Created both count
            // as success; any other status is logged, and the method still reaches the completion
            // log.
            RestRequest restReq = new RestRequest("/CentralServerWebServices/REST/" + _thisServer + "/RemoteProjects", Method.POST);
            restReq.AddHeader("Token", generateServiceToken());
            restReq.AddJsonBody(remoteProjects);
            var resp = restClient.Execute(restReq);
            if (resp.StatusCode == HttpStatusCode.OK || resp.StatusCode == HttpStatusCode.Created)
            {
                _log.Debug("Main Server RemoteProjects Response: " + resp.StatusCode.ToString());
            }
            else
            {
                _log.Error("Unable to synchronize RemoteProjects with " + _mainServer + " Code: " + resp.StatusCode.ToString());

            }

            _log.Info("Synch Projects: Completed.");

        }

        private RestClient getRESTClient()
        {


            // The first attempt uses http unless the self-sync settings or an earlier https retry
            // set the SSL flag.
            RestClient restClient = new RestClient("http" + (_mainServerIsSSL ? "s" : "") + "://" + _mainServer);
            RestRequest restReq = new RestRequest("/CentralServerWebServices/REST/" + _thisServer + "/RemoteProjects", Method.GET);
            restReq.AddHeader("Token", generateServiceToken());

            try
            {

                _log.Debug("Testing main server Connection: " + restClient.BaseUrl?.ToString() + "/" + restReq.Resource);
                var result = restClient.Execute<List<RemoteProject>>(restReq);
                // A transport error is rethrown so the catch below can try https. A non-200 status
                // without an error is only logged, and the client is still returned.
                if (result.ErrorException != null)
                {
                    throw result.ErrorException;
                }

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //200
                    _log.Debug("Found " + result.Data.Count.ToString() + " existing remote projects for " + _thisServer);
                }
                else
                {
                    _log.Info("Encountered issue while trying to check connection to main server : " + _mainServer + " Code:  " + result.StatusCode.ToString());
                }
                return restClient;
            }
            catch (Exception ex)
            {
                if (_mainServerIsSSL == false)
                {
                    //Try again with https:
                    _log.Info("Retrying connection to " + _mainServer + " with SSL...");
                    // The retry reuses the same request and token. Its ErrorException is not
                    // checked, so the client is returned whatever the outcome, and the SSL flag
                    // turns on only for a 200 response.
                    restClient.BaseUrl = new Uri("https://" + _mainServer);
                    var result = restClient.Execute<List<RemoteProject>>(restReq);
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        //200
                        _log.Debug("Found " + result.Data.Count.ToString() + " existing remote projects for " + _thisServer);
                        _mainServerIsSSL = true;
                    }
                    else
                    {
                        _log.Info("Encountered issue while trying to check connection to main server : " + _mainServer + " Code:  " + result.StatusCode.ToString());
                    }
                    return restClient;
                }
                else
                {
                    _log.Error("Main Server Projects Synch: Encountered an error, but had already tried switching to SSL: ", ex);
                }

            }
            return null;
        }


        private string generateServiceToken()
        {
            string SASL = "<service-token-salt>";
            DateTime T = DateTime.Now;
            T = T.ToUniversalTime();
            // The token changes every hour: the fixed value is followed by the UTC day, month,
            // year and hour. "hh" is the 12-hour clock, so 01:00 and 13:00 UTC on the same day
            // give the same token. The receiving server must build the same string to accept it.
            return EncryptionHelper.HashToReadable(SASL + T.ToString("ddMMyyyyhh"), "Telsavia");
        }
    }
}
