using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models;
using CentralServerWebServices.Filters;

namespace CentralServerWebServices.Helpers
{
    /// <summary>
    /// Checks made inside REST actions: each returns null when the request may go on, else the
    /// answer to send back.
    /// </summary>
    public static class RESTAuthHelper
    {
        /// <summary>The REST access token of the request (Token header or bearer), which must be valid.</summary>
        public static HttpResponseMessage CheckAuthorized(HttpRequestMessage request, out IDalrafenOAuthToken accessToken)
        {
            accessToken = DalrafenOAuthToken.Find(AuthenticationFilterAttribute.GetRequestToken(request));
            if (accessToken == null)
            {
                return request.CreateErrorResponse(HttpStatusCode.Unauthorized, "A valid access token is required.");
            }
            return null;
        }

        /// <summary>The user a token acts for must hold one of the global roles.</summary>
        public static HttpResponseMessage ValidateRole(HttpRequestMessage request, ThreeLeggedOAuthToken token, List<string> roles)
        {
            var user = token == null ? null : new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString).GetUser(token.ExternalId);
            if (!RoleAuthorizationFilterAttribute.HasRole(user, roles))
            {
                return request.CreateErrorResponse(HttpStatusCode.Forbidden, "One of these roles is required: " + string.Join(", ", roles));
            }
            return null;
        }
    }
}
