/*
 * Queries the integration event service about this installation's subscription. Each request
 * carries a tenantId header taken from the SystemGuid row of the SystemSettings table, which is
 * read once and then cached. Requests go through one lazily built RestClient aimed at the server
 * passed to the constructor. Each response goes to checkResponse with the expected 200 status
 * before its plain-text body is used.
 */
using log4net;
using RestSharp;
using System.Linq;
using System.Reflection;
using System.Net;
using IntegrationEventProcessor;

namespace Telsavia.Tasks.IntegrationEvents
{
    internal class SubscriptionEvents : RestClientBase
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _connStr = string.Empty;
        private string _tenantId = "";
        private string _baseUrl = "";

        /// <summary>
        /// The client is created on first use and reused afterwards, and its address is fixed by
        /// the constructor.
        /// </summary>
        protected override RestClient getRESTClient()
        {
            if (_restClient == null)
            {
                _log.Info("Setting up Integration Service REST client with " + _baseUrl);
                _restClient = new RestClient(_baseUrl);
            }
            return _restClient;
        }

        public SubscriptionEvents(string connStr, string server)
        {
            _connStr = connStr;
            _baseUrl = server;
        }

        internal bool IsSubscribed()
        {
            IRestRequest request = new RestRequest("/api/Subscription/exists", Method.GET);
            request.AddHeader("tenantId", getTenantId());
            request.AddHeader("accept", "text/plain");
            IRestResponse response = getRESTClient().Execute(request);
            checkResponse("IntegrationEventsIsSubscribed", request, response, HttpStatusCode.OK);
            // The body is compared after upper-casing, so "true" and "True" both give true and any
            // other text gives false.
            return response.Content.ToUpper() == "TRUE" ? true : false;
        }

        internal string getSubscriptionConnection()
        {
            IRestRequest request = new RestRequest("/api/Subscription/key", Method.GET);
            request.AddHeader("tenantId", getTenantId());
            request.AddHeader("accept", "text/plain");

            IRestResponse response = getRESTClient().Execute(request);
            checkResponse("IntegrationEventsGetSubscriptionConnection", request, response, HttpStatusCode.OK);
            return response.Content;
        }

        /// <summary>
        /// An empty cache triggers a database read. If no SystemGuid row exists, the result stays
        /// empty and the next call reads again.
        /// </summary>
        public string getTenantId()
        {
            if (!string.IsNullOrEmpty(_tenantId))
            {
                return _tenantId;
            }
            using (var dbContext = new TaskDataClassesDataContext(_connStr))
            {
                // DataContext.CommandTimeout is in seconds, so the lookup may run for up to two
                // minutes.
                dbContext.CommandTimeout = 120;
                var systemGuid = dbContext.SystemSettings.FirstOrDefault(s => s.Name == "SystemGuid");
                if (systemGuid != null)
                {
                    _tenantId = systemGuid.Value;
                }
            }
            return _tenantId;
        }
    }
}
