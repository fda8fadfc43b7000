using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;

namespace CentralServerWebServices.Filters
{
    /// <summary>
    /// Runs after AuthenticationFilter. SupportedTokenTypes limits the kinds of token accepted
    /// (all when unset): one of the token's "Type" claims must be among them. Roles (comma separated global roles, e.g. "Administrator,Project
    /// Coordinator") requires the user a token acts for to hold one of them; a token acting for no
    /// user (two-legged) is not checked for roles.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class RoleAuthorizationFilterAttribute : AuthorizationFilterAttribute
    {
        public string Roles { get; set; }

        public DalrafenOAuthTokenType[] SupportedTokenTypes { get; set; }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var identity = actionContext.RequestContext.Principal?.Identity as ClaimsIdentity;
            string tokenType = identity?.FindFirst(AuthenticationFilterAttribute.TypeClaim)?.Value;
            if (tokenType == null)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "No token was sent.");
                return;
            }

            var tokenTypes = identity.FindAll(AuthenticationFilterAttribute.TypeClaim).Select(c => c.Value).ToList();
            if (SupportedTokenTypes != null && !SupportedTokenTypes.Any(t => tokenTypes.Contains(t.ToString())))
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden, "This kind of token (" + string.Join("/", tokenTypes) + ") is not accepted here.");
                return;
            }

            string externalId = identity.FindFirst(AuthenticationFilterAttribute.ExternalIdClaim)?.Value;
            if (!String.IsNullOrEmpty(Roles) && externalId != null)
            {
                RevitUser user = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString).GetUser(externalId);
                if (!HasRole(user, Roles.Split(',')))
                {
                    actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden, "One of these roles is required: " + Roles);
                }
            }
        }

        /// <summary>Whether a user holds one of the global roles (names compared trimmed, ignoring case).</summary>
        public static bool HasRole(RevitUser user, IEnumerable<string> roles)
        {
            if (user == null)
            {
                return false;
            }
            var wanted = roles.Select(r => r.Trim().ToLower()).ToList();
            return user.RevitUserRoles.Any(rur => rur.UserRole != null && wanted.Contains(rur.UserRole.Type.Trim().ToLower()));
        }
    }
}
