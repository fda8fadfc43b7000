/*
 * Issues REST access tokens after checking the client id against the "Client ID" system setting. A
 * request with a client secret gets a two-legged token if the secret matches; otherwise its user
 * name and password are checked and a three-legged token carries the user's external id. Refresh
 * trades a refresh token for a new token and needs no client id.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using CentralServerWebServices.Models.REST;
using log4net;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// Sign-in to the REST API. The client id must be the server's "Client ID" system setting; with
    /// a user's name and password the token acts for that user, with the "Client Secret" system
    /// setting for the application (two-legged).
    /// </summary>
    [RoutePrefix("REST/Auth")]
    public class AuthController : ApiController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [HttpPost]
        [Route("Authenticate")]
        public HttpResponseMessage Authenticate(AuthenticationRequest request)
        {
            var db = DatabaseConnectionStrings.DatabaseConnectionString;
            // A null request or a missing client id fails here too. The id is compared
            // case-insensitively.
            if (request == null || String.IsNullOrEmpty(request.ClientId) ||
                !request.ClientId.Equals(SystemSettingsHelper.GetSystemSetting(db, "Client ID"), StringComparison.OrdinalIgnoreCase))
            {
                return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "Unknown client id.");
            }

            // Any non-empty secret takes the application path, and the user name and password are
            // then ignored.
            if (!String.IsNullOrEmpty(request.ClientSecret))
            {
                // Unlike the client id, the secret must match exactly, case included.
                if (request.ClientSecret != SystemSettingsHelper.GetSystemSetting(db, "Client Secret"))
                {
                    return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "Invalid client secret.");
                }
                return Request.CreateResponse(HttpStatusCode.OK, new AccessTokenResponse(new TwoLeggedOAuthToken(request.ClientId)));
            }

            try
            {
                // Every failure here, whatever its exception, becomes the same 401, so callers
                // cannot tell an unknown user from a wrong password.
                var user = AuthenticatedUserFactory.GetAuthenticatedUser(request.Username, request.Password, true);
                return Request.CreateResponse(HttpStatusCode.OK, new AccessTokenResponse(new ThreeLeggedOAuthToken(request.Username, user.ExternalId)));
            }
            catch (Exception ex)
            {
                // Only the user name and the exception message are logged, at Info level.
                _Log.Info("REST sign-in refused for " + request.Username + ": " + ex.Message);
                return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "The user name or password is not valid.");
            }
        }

        [HttpGet]
        [Route("Refresh/{token}")]
        public HttpResponseMessage Refresh(string token)
        {
            // A null result means the refresh token was not accepted, answered with 401.
            var renewed = DalrafenOAuthToken.Refresh(token);
            if (renewed == null)
            {
                return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "Unknown or expired refresh token.");
            }
            return Request.CreateResponse(HttpStatusCode.OK, new AccessTokenResponse(renewed));
        }
    }
}
