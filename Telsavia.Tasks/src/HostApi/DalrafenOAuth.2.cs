/*
 * Obtains an access token for the host web service by POSTing the client ID and secret from
 * Settings as JSON to /REST/Auth/Authenticate and reading access_token from the reply. A missing
 * connection string, settings or host name throws before any request. Missing credentials, a
 * non-200 reply or any exception during the request yield an empty string, which callers such as
 * CreateNewProject must check. No token is cached, so each call makes a new request.
 */
using Telsavia.Tasks.DataAccess;
using log4net;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Net;
using System.Reflection;

namespace Telsavia.Tasks.HostApi
{
    internal class DalrafenOAuth
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RestClient _restClient;
        private string _connectionStr;
        private Settings _settings;

        public DalrafenOAuth(string connStr, Settings settings)
        {
            _settings = settings;
            _connectionStr = connStr;
        }

        /// <summary>
        /// The connection string is only checked for presence here and is not otherwise read by
        /// this method.
        /// </summary>
        internal string GetAccessToken()
        {
            _log.Info("Getting Dalrafen OAuth");
            if (string.IsNullOrEmpty(_connectionStr))
            {
                throw new ApplicationException("No connection passed to authenticate !");
            }

            if (_settings == null)
            {
                throw new ApplicationException("No settings passed to authenticate !");
            }

            HostApiSettings hostApiSettings = new HostApiSettings(_settings);
            if (String.IsNullOrEmpty(hostApiSettings.HostName))
            {
                throw new ApplicationException("No host passed in to Create Project!");
            }

            _restClient = new RestClient(hostApiSettings.WebServicesUrl);

            try
            {
                // If either value comes back empty, an empty token is returned without contacting
                // the host.
                string clientId = _settings.Get("Client ID", "");
                string clientSecret = _settings.Get("Client Secret", "");
                if (string.IsNullOrEmpty(clientId))
                {
                    return "";
                }
                if (string.IsNullOrEmpty(clientSecret))
                {
                    return "";
                }
                var request = new RestRequest("/REST/Auth/Authenticate", Method.POST);
                request.RequestFormat = DataFormat.Json;
                ClientIdJson credentials = new ClientIdJson { ClientId = clientId, ClientSecret = clientSecret };
                request.AddJsonBody(credentials);

                IRestResponse<OAuthResponse> response = _restClient.Execute<OAuthResponse>(request);

                // Only 200 counts as success. The body is deserialized into OAuthResponse and only
                // access_token is used; refresh_token and expires are left unread.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    _log.Info($"Successfully acquired Dalrafen Access Token");
                    return response.Data.access_token;
                }
                else
                {
                    if (response.ErrorException != null)
                    {
                        _log.Error($"Unable to acquire Dalrafen access token. Error Exception: {response.ErrorException.ToString()} Status: {response.StatusCode} : ClientID: {clientId}");
                    }
                    else
                    {
                        _log.Error($"Unable to acquire Dalrafen access token. Details: {response.Content} Status: {response.StatusCode}");
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("Uncaught error in request to get access token from Dalrafen Api", e);
            }
            return "";
        }

        /// <summary>
        /// Request body shape for the authenticate call, serialized as the JSON body.
        /// </summary>
        internal class ClientIdJson
        {
            public string ClientId { get; set; }
            public string ClientSecret { get; set; }

        }
        
        /// <summary>
        /// Reply shape matched by property name during deserialization, hence the lower-case names.
        /// </summary>
        internal class OAuthResponse
        {
            public string access_token { get; set; }
            public string refresh_token { get; set; }
            public string expires { get; set; }
        }
    }
}
