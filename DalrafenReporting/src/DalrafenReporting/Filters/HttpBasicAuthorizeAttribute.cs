using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Web;
using log4net;
using System.Reflection;
using AdministratorConsole.Core.Globals;
using System.Security.Principal;
using AdministratorConsole.Core.Models;
using System.Web.Http;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using System.Web.Http.Controllers;
using AdministratorConsole.Core.Factories;
using DalrafenReporting.Models;

namespace DalrafenReporting.Filters
{
    /// <summary>
    /// Authorization filter for the reporting feeds. A request passes only with a route access key
    /// that matches a stored key and Basic credentials for a user allowed on that key's project.
    /// Every failure sets a 401 response, which stops the action from running.
    /// </summary>
    public class HttpBasicAuthorizeAttribute : AuthorizeAttribute
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The key parameter name within the RouteData
        /// </summary>
        public string AccessKeyParameter { get; set; }

        /// <summary>
        /// When true, the checks run even if the "OData Requires Authentication" system setting is
        /// off.
        /// </summary>
        public bool AuthorizationRequiredAlways { get; set; }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            // Authentication can be turned off globally through this system setting.
            // AuthorizationRequiredAlways overrides it for individual actions.
            var authRequired = SystemSettingsHelper.GetSystemSettingBool(DatabaseConnectionStrings.DatabaseConnectionString, "OData Requires Authentication", true);
            if (authRequired || AuthorizationRequiredAlways)
            {
                // An attribute used without AccessKeyParameter rejects every request whenever
                // authentication is required.
                if (!string.IsNullOrEmpty(AccessKeyParameter))
                {
                    string accessKeyValue = null;
                    // A missing route value leaves the key null, which ends in a 401 below.
                    if (actionContext.ControllerContext.RouteData.Values.ContainsKey(AccessKeyParameter))
                        accessKeyValue = actionContext.ControllerContext.RouteData.Values[AccessKeyParameter].ToString();

                    if (!string.IsNullOrEmpty(accessKeyValue))
                    {
                        var externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);

                        //Try to find a matching access key
                        var externalAccessKey = externalAccessKeyService.GetExternalAccessKey(accessKeyValue);
                        if (externalAccessKey != null)
                        {
                            // Project on the wrapped key may be null. Such keys are handled in the
                            // non-project branch below.
                            var accessKey = new ExternalKey(externalAccessKey);

                            if (actionContext.Request.Headers.Authorization != null)
                            {
                                // The header parameter is decoded from base64 into the
                                // "username:password" form that HTTP Basic uses.
                                string credentials = Encoding.Default.GetString(Convert.FromBase64String(actionContext.Request.Headers.Authorization.Parameter));
                                //Check to see if there is a value
                                if (!string.IsNullOrEmpty(credentials))
                                {
                                    // Split at the first colon only, so a password may itself
                                    // contain colons: "user1:a:b" gives "user1" and "a:b". Text
                                    // with no colon gives one part and a 401.
                                    var usernamePassword = credentials.Split(new[] { ':' }, 2);
                                    if (usernamePassword.Length == 2)
                                    {
                                        // Any exception during sign-in, logging or user lookup
                                        // becomes a 401, never a server error. Only the general
                                        // catch records the exception message.
                                        try
                                        {
                                            //Log in using Dalrafen methods - note we still need to check the type of user
                                            var dalrafenUser = AuthenticatedUserFactory.GetAuthenticatedUser(usernamePassword[0], usernamePassword[1], false);

                                            //Adding a log entry to show that a DalrafenService user was used
                                            LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, dalrafenUser.Id, dalrafenUser.Email, LogType.DalrafenServiceUser, string.Empty, HttpContext.Current.Request.UserHostAddress);

                                            //Authenticate as a Revit user - just to be thorough
                                            var user = UserAtheticationHelper.GetRevitUser(false, dalrafenUser.InternalId, DatabaseConnectionStrings.DatabaseConnectionString);
                                            // An account that signs in but has no matching Revit
                                            // user is logged and rejected like a failed login.
                                            if (user != null)
                                            {
                                                // The controllers find the user again through this
                                                // claim, so its type and InternalId value must stay
                                                // in step with their ClaimTypes.NameIdentifier
                                                // lookup, which uses the same URI.
                                                var claims = new List<Claim>() {
                                                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", user.InternalId),
                                                };
                                                ClaimsIdentity claimsIdentity = new ClaimsIdentity(claims);
                                                // Set before the project check. On rejection the 401
                                                // response keeps the action from running, so the
                                                // principal is never read.
                                                actionContext.ControllerContext.RequestContext.Principal = new ClaimsPrincipal(new[] { claimsIdentity });

                                                //Now we can go ahead and verify that the user can actually access the supplied project
                                                if (accessKey.Project != null)
                                                {
                                                    // Either direct project access or administrator
                                                    // access on the project is enough.
                                                    if (user.CanAccessProject(accessKey.Project.Id) || accessKey.Project.HasAdministratorAccess(user))
                                                        IsAuthorized(actionContext);
                                                    else
                                                    {
                                                        _Log.Info("Unable to access the selected project " + accessKey.Project.Id + " as user: " + dalrafenUser.InternalId);
                                                        // Failure entries record the submitted username and
                                                        // the source address, since no user id is passed.
                                                        LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, usernamePassword[0], LogType.DalrafenServiceUserMissingAccess, "Source: " + HttpContext.Current.Request.UserHostAddress, null);
                                                        HandleUnauthorizedRequest(actionContext);
                                                    }
                                                }
                                                else //Need to allow authentication for services
                                                {
                                                    _Log.Info("This is not a project based authentication");
                                                    // Keys with no project pass on valid credentials
                                                    // alone.
                                                    IsAuthorized(actionContext);
                                                }
                                            }
                                            else
                                            {
                                                _Log.Info("Unable to find the selected access key user: " + dalrafenUser.InternalId);
                                                LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, usernamePassword[0], LogType.DalrafenServiceUserSuccessFailure, "Source: " + HttpContext.Current.Request.UserHostAddress, null);
                                                HandleUnauthorizedRequest(actionContext);
                                            }
                                        }
                                        catch (DalrafenUserException)
                                        {
                                            LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, usernamePassword[0], LogType.DalrafenServiceUserSuccessFailure, "Source: " + HttpContext.Current.Request.UserHostAddress, null);
                                            HandleUnauthorizedRequest(actionContext);
                                        }
                                        catch (Exception ex)
                                        {
                                            LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, usernamePassword[0], LogType.DalrafenServiceUserSuccessFailure, "Source: " + HttpContext.Current.Request.UserHostAddress, ex.Message);
                                            HandleUnauthorizedRequest(actionContext);
                                        }
                                    }
                                    else
                                    {
                                        _Log.Info("Invalid user info details: " + accessKeyValue);
                                        HandleUnauthorizedRequest(actionContext);
                                        return;
                                    }
                                }
                                else
                                {
                                    _Log.Info("Unable to find user info: " + accessKeyValue);
                                    HandleUnauthorizedRequest(actionContext);
                                    return;
                                }
                            }
                            else
                            {
                                _Log.Info("Unable to find authorization header: " + accessKeyValue);
                                HandleUnauthorizedRequest(actionContext);
                                return;
                            }
                        }
                        else
                        {
                            _Log.Info("Access key not found for OData route: " + accessKeyValue);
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
            else
            {
                // With authentication off and not forced, no key or credential is checked and no
                // principal is set here.
                IsAuthorized(actionContext);
            }
        }

        /// <summary>
        /// Returns a bare 401. No WWW-Authenticate challenge is added, so clients get no Basic
        /// prompt.
        /// </summary>
        protected override void HandleUnauthorizedRequest(HttpActionContext actionContext)
        {
            actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized) { ReasonPhrase = "Unauthorized" };
        }
    }
}
