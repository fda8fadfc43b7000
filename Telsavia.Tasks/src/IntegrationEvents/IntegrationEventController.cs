using IntegrationEventContracts;
using IntegrationEventProcessor;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Data.Linq;

namespace Telsavia.Tasks.IntegrationEvents
{
    internal class IntegrationEventConsts
    {
        static internal string baseUrl = "https://triggers.velbedor.com";
    }

    // All the public ClientBase method Get/Post/Put/Delete signatures use  a RestClient and method adaptor - for unit testing
    // most of these are exercised outside unit testing, but (in general) cover the scenarios where the Client is in a bad state
    internal class SubscriptionEvents : RestClientBase
    {
        // This client is designed for potentially multiple 'subscriptions' from a single client application
        // In practise we are only planning one at any given time per client
        // The base URL is part of the config for the connection, because we want it to work in both test and production over time.
        private readonly string _connStr = string.Empty;
        /// <summary>
        /// Empty means the tenant id is not known yet, so the database is queried again on the next
        /// call.
        /// </summary>
        private string _tenantId = "";
        private string _baseUrl = "";

        public SubscriptionEvents(string connStr, string server)
        {
            _connStr = connStr;
            _baseUrl = server;
        }

        #region Integration Events
        /// <summary>
        /// The client is built once with the base URL current on the first call and reused after
        /// that.
        /// </summary>
        protected override RestSharp.RestClient getRESTClient()
        {
            if (_restClient == null)
            {
                _log.Info("Setting up Integration Service REST client with " + _baseUrl);
                _restClient = new RestSharp.RestClient(_baseUrl);
            }
            return _restClient;
        }

        internal bool IsSubscribed()
        {
            // GET /api/Subscription/exists
            _log.Info("Calling Get Subscription Exists API to Trigger Manager");

            // Every request sends the tenantId header. The first call may query the database to
            // get it.
            var request = new RestSharp.RestRequest("/api/Subscription/exists", RestSharp.Method.GET)
                .AddHeader("tenantId", getTenantId())
                .AddHeader("accept", "text/plain");

            var response = getRESTClient().Execute(request);
            // Only 200 OK is passed as an accepted status.
            checkResponse("IntegrationEventsIsSubscribed", request, response, new System.Net.HttpStatusCode[] { System.Net.HttpStatusCode.OK });

            // Compared case-insensitively: "true" or "True" gives true, any other content gives
            // false.
            return response.Content.ToUpper() == "TRUE" ? true : false;
        }

        internal string getSubscriptionConnection()
        {
            // GET /api/Subscription/key
            _log.Info("Calling Get Subscription Key API to Trigger Manager");

            var request = new RestSharp.RestRequest("/api/Subscription/key", RestSharp.Method.GET)
                .AddHeader("tenantId", getTenantId())
                .AddHeader("accept", "text/plain");

            var response = getRESTClient().Execute(request);
            checkResponse("IntegrationEventsGetSubscriptionConnection", request, response, new System.Net.HttpStatusCode[] { System.Net.HttpStatusCode.OK });

            return response.Content;
        }

        internal string testConnection()
        {
            // POST /api/Subscription/connected
            _log.Info("Sending HELLO to Trigger Manager");

            var request = new RestSharp.RestRequest("/api/Subscription/connected", RestSharp.Method.POST)
                .AddHeader("tenantId", getTenantId());

            var response = getRESTClient().Execute(request);
            checkResponse("SendingHelloToTriggerManager", request, response, new System.Net.HttpStatusCode[] { System.Net.HttpStatusCode.OK });

            return response.Content;
        }

        internal string reply()
        {
            // POST /api/Subscription/reply
            _log.Info("Sending reply from received HELLO to Trigger Manager");

            var request = new RestSharp.RestRequest("/api/Subscription/reply", RestSharp.Method.POST)
                .AddHeader("tenantId", getTenantId());

            var response = getRESTClient().Execute(request);
            checkResponse("SendingReplyToTriggerManager", request, response, new System.Net.HttpStatusCode[] { System.Net.HttpStatusCode.OK });

            return response.Content;
        }

        #endregion

        /// <summary>
        /// Returns the cached id when one exists. Otherwise reads the SystemGuid setting. If none
        /// is found it logs a warning and returns an empty string.
        /// </summary>
        public string getTenantId()
        {
            if (!string.IsNullOrEmpty(_tenantId)) return _tenantId;

            //Get the Tenant/System Guid from the system settings table
            _log.Info("Aquiring Tenant Id for Triggers from the database");

            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                //originally these calls took so long I needed to set them to 120secs (2mins)
                context.CommandTimeout = 120;

                // If several rows are named SystemGuid, the first one returned is used.
                var systemGuid = context.SystemSettings.FirstOrDefault(s => s.Name == "SystemGuid");
                if (systemGuid != null) _tenantId = systemGuid.Value;

            }

            if (string.IsNullOrEmpty(_tenantId)) _log.Warn("No Tenant Id Found the database for Triggers?");

            return _tenantId;
        }

        #region Logging

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }

}
