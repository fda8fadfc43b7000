using System;
using System.Net;
using log4net;
using RestSharp;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class OAuthDataRepository : IOAuthDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RestClient restClient;

        public OAuthDataRepository(string authenticationEndpoint)
        {
            // The trailing slash is trimmed because each request route starts with one, avoiding a
            // double slash.
            restClient = new RestClient(authenticationEndpoint.TrimEnd(new char[] { '/' }));
        }

        public string GetAuthenticatedUser(string clientId, string clientSecret, string route)
        {
            // Client credentials are sent as one token joined with "||".
            return GetAuthenticatedUser(clientId + "||" + clientSecret, route);
        }

        public string GetAuthenticatedUser(string token, string route)
        {
            _Log.Debug("Attempting retrieval of authenticated user: " + route);

            RestRequest request = new RestRequest("/" + route + "/GetAuthenticatedUser", Method.POST);
            request.AddParameter("accessToken", token, ParameterType.RequestBody);

            // Transport failures are not thrown here; they end up as a non-OK status and the
            // empty-string result.
            var response = restClient.Execute(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                _Log.Debug("Retrieval of authenticated user complete: " + response.Content);
                return response.Content;
            }
            else
            {
                _Log.Debug("Retrieval of authenticated user failed: (" + response.StatusCode.ToString() + ") " + response.Content);
                // An empty string means no authenticated user, whatever the failure cause.
                return string.Empty;
            }
        }
    }
}
