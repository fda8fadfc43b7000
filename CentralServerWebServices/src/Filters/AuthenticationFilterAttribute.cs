using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using log4net;

namespace CentralServerWebServices.Filters
{
    /// <summary>
    /// Lets a request through only with a valid token, and sets the caller as the request's
    /// principal: claim "Type" holds the kind of token (a DalrafenOAuthTokenType name),
    /// "ExternalId" the user's external id where the token acts for a user. A token a client program
    /// holds (from REST/Auth, or a signed-in client's security token) carries a second "Type" claim,
    /// App, which the actions that take tokens of programs acting for their user ask for.
    /// A REST access token (from REST/Auth) is always accepted, in the "Token" header or as
    /// "Authorization: Bearer". AcceptServiceToken also accepts the service token of the
    /// Dalrafen servers (a two-legged caller); AcceptSecurityToken the security token of a signed-in
    /// client, sent with its "UserName" and "MachineName" headers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class AuthenticationFilterAttribute : AuthorizationFilterAttribute
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string TokenHeader = "Token";
        public const string TypeClaim = "Type";
        public const string ExternalIdClaim = "ExternalId";

        public bool AcceptServiceToken { get; set; }

        public bool AcceptSecurityToken { get; set; }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var request = actionContext.Request;
            string token = GetRequestToken(request);
            if (String.IsNullOrEmpty(token))
            {
                actionContext.Response = request.CreateErrorResponse(HttpStatusCode.Unauthorized, "No token was sent.");
                return;
            }

            ClaimsIdentity identity = null;
            IDalrafenOAuthToken accessToken = DalrafenOAuthToken.Find(token);
            if (accessToken != null)
            {
                identity = CreateIdentity(accessToken.GetTokenType(), (accessToken as ThreeLeggedOAuthToken)?.Username, (accessToken as ThreeLeggedOAuthToken)?.ExternalId, DalrafenOAuthTokenType.App);
            }
            else if (AcceptServiceToken && SecurityHelper.ServiceTokenValid(token))
            {
                identity = CreateIdentity(DalrafenOAuthTokenType.TwoLegged, null, null);
            }
            else if (AcceptSecurityToken)
            {
                string userName = GetHeader(request, "UserName");
                string machineName = GetHeader(request, "MachineName");
                if (SecurityHelper.SecurityTokenValid(userName, machineName, token))
                {
                    RevitUser user = new UserService(DatabaseConnectionStrings.DatabaseConnectionString).GetUserByUserName(userName);
                    if (user != null)
                    {
                        identity = CreateIdentity(DalrafenOAuthTokenType.ThreeLegged, userName, user.ExternalId, DalrafenOAuthTokenType.App);
                    }
                }
            }

            if (identity == null)
            {
                _Log.Info("Invalid token for " + request.RequestUri);
                actionContext.Response = request.CreateErrorResponse(HttpStatusCode.Unauthorized, "Invalid or expired token.");
                return;
            }

            actionContext.RequestContext.Principal = new ClaimsPrincipal(identity);
        }

        /// <summary>The token of a request: the "Token" header, else the bearer token.</summary>
        public static string GetRequestToken(HttpRequestMessage request)
        {
            string token = GetHeader(request, TokenHeader);
            if (String.IsNullOrEmpty(token) && request.Headers.Authorization != null &&
                String.Equals(request.Headers.Authorization.Scheme, "Bearer", StringComparison.OrdinalIgnoreCase))
            {
                token = request.Headers.Authorization.Parameter;
            }
            return token;
        }

        private static string GetHeader(HttpRequestMessage request, string name)
        {
            IEnumerable<string> values;
            return request.Headers.TryGetValues(name, out values) ? values.FirstOrDefault() : null;
        }

        private static ClaimsIdentity CreateIdentity(DalrafenOAuthTokenType type, string userName, string externalId, params DalrafenOAuthTokenType[] alsoTypes)
        {
            var claims = new List<Claim> { new Claim(TypeClaim, type.ToString()) };
            claims.AddRange(alsoTypes.Select(t => new Claim(TypeClaim, t.ToString())));
            if (!String.IsNullOrEmpty(userName))
            {
                claims.Add(new Claim(ClaimTypes.Name, userName));
            }
            if (!String.IsNullOrEmpty(externalId))
            {
                claims.Add(new Claim(ExternalIdClaim, externalId));
            }
            return new ClaimsIdentity(claims, "Token");
        }
    }
}
