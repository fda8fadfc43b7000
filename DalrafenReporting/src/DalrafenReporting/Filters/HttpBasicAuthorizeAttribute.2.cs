/*
 * Guards the reporting OData actions with Basic authentication tied to an access key taken from
 * the route. Unless the system setting "OData Requires Authentication" reads false, it looks up
 * the access key and decodes the Basic credentials from the Authorization header. It then
 * authenticates the user, finds the matching Revit user and, when the key belongs to a project,
 * checks that this user may access or administer the project. Passing every check leaves the
 * response unset so the action runs; a failed step goes through HandleUnauthorizedRequest, which
 * answers 401 and stops the action. Authenticated requests and failed attempts are written to the
 * action log with the caller's address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Models;
using log4net;

namespace DalrafenReporting.Filters
{
    /// <summary>
    /// Attribute that protects OData controllers
    /// </summary>
    public class HttpBasicAuthorizeAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// Name of the route value holding the access key, for example "accessKey" as set on the
        /// controllers; when it is null or empty, every request is refused while authentication is
        /// required.
        /// </summary>
        public string AccessKeyParameter { get; set; }

        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Checks whether the incoming message has valid access
        /// </summary>
        /// <param name="actionContext"></param>
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var requiresAuthentication = SystemSettingsHelper.GetSystemSettingBool(DatabaseConnectionStrings.DatabaseConnectionString, "OData Requires Authentication", true);
            // With authentication switched off, no key or credentials are checked here, and the
            // actions still do their own access-key lookup.
            if (!requiresAuthentication)
            {
                IsAuthorized(actionContext);
                return;
            }

            if (!string.IsNullOrEmpty(AccessKeyParameter))
            {
                string accessKey = null;
                // The key is taken from the route values; a missing value leaves accessKey null,
                // so the request is refused below.
                if (actionContext.ControllerContext.RouteData.Values.ContainsKey(AccessKeyParameter))
                {
                    accessKey = actionContext.ControllerContext.RouteData.Values[AccessKeyParameter].ToString();
                }

                if (!string.IsNullOrEmpty(accessKey))
                {
                    // A fresh service is built for each authorization check against the central
                    // database.
                    ExternalAccessKeyService accessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
                    var externalKey = accessKeyService.GetExternalAccessKey(accessKey);

                    if (externalKey != null)
                    {
                        // Wrapping the record exposes the key's Project, which decides after the
                        // user is found whether a project check applies.
                        ExternalKey key = new ExternalKey(externalKey);
                        if (actionContext.Request.Headers.Authorization != null)
                        {
                            // The Basic header parameter is base64 text; it is decoded to a string
                            // of the form user:password before splitting.
                            var token = Encoding.Default.GetString(Convert.FromBase64String(actionContext.Request.Headers.Authorization.Parameter));
                            if (!string.IsNullOrEmpty(token))
                            {
                                var userInfo = token.Split(':');
                                // Exactly two parts are required, so a password that itself
                                // contains a colon, as in "bob:pa:ss", splits into three parts and
                                // is refused.
                                if (userInfo.Length == 2)
                                {
                                    try
                                    {
                                        // Any exception thrown while checking the name and
                                        // password is handled by the catch blocks below and
                                        // answered with 401.
                                        var authenticatedUser = AuthenticatedUserFactory.GetAuthenticatedUser(userInfo[0], userInfo[1], false);
                                        // The request is logged as an OData request with the
                                        // user's id, email and the caller's IP address once the
                                        // user is authenticated, before any project check.
                                        LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, authenticatedUser.Id, authenticatedUser.Email, LogType.ODataRequest, string.Empty, HttpContext.Current.Request.UserHostAddress);

                                        // Check to see whether a user exists
                                        var revitUser = UserAtheticationHelper.GetRevitUser(false, authenticatedUser.InternalId, DatabaseConnectionStrings.DatabaseConnectionString);
                                        if (revitUser != null)
                                        {
                                            // The principal carries a single NameIdentifier claim
                                            // with the Revit user's internal id and is set before
                                            // the project check.
                                            actionContext.ControllerContext.RequestContext.Principal = new ClaimsPrincipal(new[]
                                            {
                                                new ClaimsIdentity(new List<Claim>{
                                                    new Claim(ClaimTypes.NameIdentifier, revitUser.InternalId)
                                                })
                                            });

                                            // A key with no project skips the project check and is
                                            // allowed once the Revit user is found.
                                            if (key.Project != null)
                                            {
                                                // Either explicit project access or administrator
                                                // rights on the project is enough to pass.
                                                if (revitUser.CanAccessProject(key.Project.Id) || key.Project.HasAdministratorAccess(revitUser))
                                                {
                                                    IsAuthorized(actionContext);
                                                }
                                                else
                                                {
                                                    _Log.Info("Unable to access the selected project " + key.Project.Id + " as user: " + authenticatedUser.InternalId);
                                                    // A denied project request is logged under its own
                                                    // log type, keyed by the user name from the header
                                                    // rather than the internal id.
                                                    LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, userInfo[0], LogType.ODataUnauthorisedProjectRequest, "Source: " + HttpContext.Current.Request.UserHostAddress);
                                                    HandleUnauthorizedRequest(actionContext);
                                                }
                                            }
                                            else
                                            {
                                                _Log.Info("This is not a project based authentication");
                                                IsAuthorized(actionContext);
                                            }
                                        }
                                        else
                                        {
                                            _Log.Info("Unable to find the selected access key user: " + authenticatedUser.InternalId);
                                            LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, userInfo[0], LogType.ODataRequestFailure, "Source: " + HttpContext.Current.Request.UserHostAddress);
                                            HandleUnauthorizedRequest(actionContext);
                                        }
                                    }
                                    catch (DalrafenUserException)
                                    {
                                        // A DalrafenUserException is logged without its message,
                                        // while any other exception records e.Message; both end in
                                        // 401.
                                        LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, userInfo[0], LogType.ODataRequestFailure, "Source: " + HttpContext.Current.Request.UserHostAddress);
                                        HandleUnauthorizedRequest(actionContext);
                                    }
                                    catch (Exception e)
                                    {
                                        LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, userInfo[0], LogType.ODataRequestFailure, "Source: " + HttpContext.Current.Request.UserHostAddress, e.Message);
                                        HandleUnauthorizedRequest(actionContext);
                                    }
                                }
                                else
                                {
                                    _Log.Info("Invalid user info details: " + accessKey);
                                    HandleUnauthorizedRequest(actionContext);
                                    return;
                                }
                            }
                            else
                            {
                                _Log.Info("Unable to find user info: " + accessKey);
                                HandleUnauthorizedRequest(actionContext);
                                return;
                            }
                        }
                        else
                        {
                            _Log.Info("Unable to find authorization header: " + accessKey);
                            HandleUnauthorizedRequest(actionContext);
                            return;
                        }
                    }
                    else
                    {
                        _Log.Info("Access key not found for OData route: " + accessKey);
                        HandleUnauthorizedRequest(actionContext);
                        return;
                    }
                }
                else
                {
                    _Log.Info("Access key unavailable for OData route");
                    HandleUnauthorizedRequest(actionContext);
                    return;
                }
            }
            else
            {
                _Log.Info("AccessKeyParameter was not specified as part of the filter");
                HandleUnauthorizedRequest(actionContext);
                return;
            }
        }

        protected override void HandleUnauthorizedRequest(HttpActionContext actionContext)
        {
            // Setting Response in an authorization filter short-circuits Web API, so the action
            // never runs and the caller gets 401 with the reason phrase "Unauthorized".
            actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
            actionContext.Response.ReasonPhrase = "Unauthorized";
        }
    }
}
