using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Web.Services;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Helpers;
using System.Web.Services.Protocols;
using CentralServerWebServices.Models.SOAP;

namespace CentralServerWebServices
{
    /// <summary>
    /// SOAP service that hands out stored OAuth tokens for an OAuth type, either the primary one or
    /// a project-specific one, and requests refreshes when a token is within ten minutes of expiry.
    /// Every method checks the license first and the service token second.
    /// </summary>
    [WebService(Namespace = "http://www.centralserver.example/OAuthService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class OAuth : WebService
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the "default" OAuth token for a specific OAuth type
        /// </summary>
        /// <returns>CentralServerWebServices.Models.SOAP.WebOAuthToken</returns>
        [WebMethod]
        public WebOAuthToken GetOAuthToken(string serviceToken, string OAuthType)
        {
            // The license check runs before the service token is validated, so an unlicensed
            // server rejects every caller with InvalidLicense whatever token it sends.
            if (!LicensingHelper.LicenseAvailable)
            {
                _log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            // The InvalidOAuthIdentifier faults raised below reach the caller unchanged; any other
            // failure inside this try is rethrown as a generic DataError SoapException.
            try
            {
                // 2023-05-23 Now that BIM360 has been rebranded as Autodesk Docs there is large potential
                // for the legacy/saved Dalrafen configuration for the OAuthType, which will remain "BIM360"
                // to no longer match what is passed from the centralserver.
                if (OAuthType.Equals("A360", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the exact text "A360" is remapped, ignoring case. Any other value goes
                    // to the lookup unchanged, and a null OAuthType throws here and is reported as
                    // DataError.
                    OAuthType = "BIM360";
                }

                var db = DatabaseConnectionStrings.DatabaseConnectionString;
                var pdb = DatabaseConnectionStrings.ProjectConnectionString;
                var oauthSvc = new OAuthService(db, pdb);

                var tokens = oauthSvc.GetAllOauthTokens(OAuthType);
                // An empty list and a list with no primary entry are told apart in the fault
                // message, though both end up as the same InvalidOAuthIdentifier fault.
                if (tokens.Count <= 0)
                {
                    throw new SoapException("No oAuth token in the database for :" + OAuthType, new System.Xml.XmlQualifiedName("InvalidOAuthIdentifier"));
                }
                // When several tokens are flagged primary, the first one in list order wins.
                var token = tokens.FirstOrDefault(ot => ot.IsPrimary);
                if (token == null)
                {
                    throw new SoapException(OAuthType + " does not have a default token", new System.Xml.XmlQualifiedName("InvalidOAuthIdentifier"));
                }
                else if(token.InvalidToken)
                {
                    throw new SoapException(OAuthType + " Token has become invalid. Your administrator must ReAuthenticate in Dalrafen Server Settings page", new System.Xml.XmlQualifiedName("InvalidOAuthIdentifier"));
                }

                var authToken = token.AuthToken;
                var refreshToken = token.RefreshToken;
                var authenticatedBy = token.AuthenticatedBy;
                var additionalInformation = token.AdditionalInformation;
                // A token with no expiry is reported as DateTime.MinValue rather than null, so
                // clients should treat MinValue as already expired.
                var expires = token.Expires.GetValueOrDefault();

                return new WebOAuthToken(authToken, refreshToken, authenticatedBy, additionalInformation, expires);
            }
            catch (SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _log.Error("GetOAuthToken(): An unexpected error occured", ex);
                throw new SoapException("Error Getting OAuth Token. See Server Logs for more details.", new System.Xml.XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Returns the project specified OAuth token, default token is returned if project specific token cannot be found
        /// </summary>
        /// <returns>CentralServerWebServices.Models.SOAP.WebOAuthToken</returns>
        [WebMethod]
        public WebOAuthToken GetOAuthTokenForProject(string serviceToken, string projectId, string OAuthType)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            try
            {
                // 2023-05-23 Now that BIM360 has been rebranded as Autodesk Docs there is large potential
                // for the legacy/saved Dalrafen configuration for the OAuthType, which will remain "BIM360"
                // to no longer match what is passed from the centralserver.
                if (OAuthType.Equals("A360", StringComparison.OrdinalIgnoreCase))
                {
                    OAuthType = "BIM360";
                }

                var db = DatabaseConnectionStrings.DatabaseConnectionString;
                var pdb = DatabaseConnectionStrings.ProjectConnectionString;
                var oauthSvc = new OAuthService(db, pdb);

                // The project-specific token is preferred. The primary token is used only when no
                // project token exists, and it is never used to replace a project token that has
                // been marked invalid.
                var token = oauthSvc.GetProjectOAuthToken(projectId, OAuthType);
                if (token == null)
                {
                    // This uses GetPrimaryOAuthToken rather than filtering GetAllOauthTokens, so
                    // the choice of primary token may differ from the one GetOAuthToken makes.
                    token = oauthSvc.GetPrimaryOAuthToken(OAuthType);
                    if (token == null)
                    {
                        throw new SoapException(OAuthType + " does not have a default token", new System.Xml.XmlQualifiedName("InvalidOAuthIdentifier"));
                    }
                }
                if (token.InvalidToken)
                {
                    throw new SoapException(OAuthType + " Token has become invalid. Your administrator must ReAuthenticate in Dalrafen Server Settings page", new System.Xml.XmlQualifiedName("InvalidOAuthIdentifier"));
                }

                var authToken = token.AuthToken;
                var refreshToken = token.RefreshToken;
                var authenticatedBy = token.AuthenticatedBy;
                var additionalInformation = token.AdditionalInformation;
                var expires = token.Expires.GetValueOrDefault();

                return new WebOAuthToken(authToken, refreshToken, authenticatedBy, additionalInformation, expires);
            }
            catch (SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _log.Error("GetOAuthToken(): An unexpected error occured", ex);
                throw new SoapException("Error Getting OAuth Token. See Server Logs for more details.", new System.Xml.XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Requests a refresh of the default OAuth Token
        /// </summary>
        [WebMethod]
        public Boolean RefreshOAuthToken(string serviceToken, string OAuthType)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            try
            {
                // 2023-05-23 Now that BIM360 has been rebranded as Autodesk Docs there is large potential
                // for the legacy/saved Dalrafen configuration for the OAuthType, which will remain "BIM360"
                // to no longer match what is passed from the centralserver.
                if (OAuthType.Equals("A360", StringComparison.OrdinalIgnoreCase))
                {
                    OAuthType = "BIM360";
                }

                var db = DatabaseConnectionStrings.DatabaseConnectionString;
                var pdb = DatabaseConnectionStrings.ProjectConnectionString;
                var oauthSvc = new OAuthService(db, pdb);
                // 1. See if we have a default token for this token type
                var tokens = oauthSvc.GetAllOauthTokens(OAuthType);
                if (tokens.Count <= 0)
                {
                    throw new SoapException("No oAuth token in the database for :" + OAuthType, new System.Xml.XmlQualifiedName("InvalidOAuthIdentifier"));
                }
                // Unlike GetOAuthToken, this method does not reject a token flagged InvalidToken
                // and will still try to refresh it.
                var token = tokens.FirstOrDefault(ot => ot.IsPrimary);
                if (token == null)
                {
                    throw new SoapException(OAuthType + " does not have a default token", new System.Xml.XmlQualifiedName("InvalidOAuthIdentifier"));
                }
                // 2. See if the token is expired (or will be shortly)
                if (token.Expires == null ||
                    (token.Expires.Value < DateTime.UtcNow || (token.Expires.Value - DateTime.UtcNow).TotalMinutes < 10))
                {
                    // BIM360 refreshes go to the monitoring service and return true straight away
                    // without waiting for the outcome. The false argument marks this as the
                    // default-token path.
                    if (OAuthType.Trim().ToLower() == "bim360")
                    {
                        ServicesHelper.PassRefreshBIM360OAuthTokenToMonitoringService(false);
                    }
                    else // 3. Refresh the token and return the result
                    {
                        token = oauthSvc.RefreshToken(OAuthType);
                        // False here means the refresh produced no token; it is not an exception.
                        return (token != null);
                    }
                }
                else
                {
                    _log.Info(OAuthType + " auth token is not expired/near expiring.  Skipping...");
                }
            }
            catch (SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _log.Error("RefreshOAuthToken(): An unexpected error occured", ex);
                throw new SoapException("Error Refreshing OAuth Token. See Server Logs for more details.", new System.Xml.XmlQualifiedName("DataError"));
            }
            // This true is also reached after the BIM360 hand-off, not only when the token was
            // still valid.
            return true; // token not expired
        }

        /// <summary>
        /// Requests a refresh of the project specified OAuth Token
        /// </summary>
        [WebMethod]
        public Boolean RefreshOAuthTokenForProject(string serviceToken, string projectId, string OAuthType)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            try
            {
                // 2023-05-23 Now that BIM360 has been rebranded as Autodesk Docs there is large potential
                // for the legacy/saved Dalrafen configuration for the OAuthType, which will remain "BIM360"
                // to no longer match what is passed from the centralserver.
                if (OAuthType.Equals("A360", StringComparison.OrdinalIgnoreCase))
                {
                    OAuthType = "BIM360";
                }

                var db = DatabaseConnectionStrings.DatabaseConnectionString;
                var pdb = DatabaseConnectionStrings.ProjectConnectionString;
                var oauthSvc = new OAuthService(db, pdb);
                // 1. See if a project specific token exists for given tenant
                var token = oauthSvc.GetProjectOAuthToken(projectId, OAuthType);
                // When no project token exists, the primary token's expiry decides whether to
                // refresh, yet the non-BIM360 branch still calls RefreshTokenForProject with the
                // project id.
                if (token == null)
                {
                    // there isn't a project specific token for the given tenant
                    // see if there is a default token for the given tenant
                    token = oauthSvc.GetPrimaryOAuthToken(OAuthType);
                    if (token == null)
                    {
                        throw new SoapException(OAuthType + " does not have a default token", new System.Xml.XmlQualifiedName("InvalidOAuthIdentifier"));
                    }
                }
                // 2. See if the token is expired (or will be shortly)
                if (token.Expires == null ||
                    (token.Expires.Value < DateTime.UtcNow || (token.Expires.Value - DateTime.UtcNow).TotalMinutes < 10))
                {
                    if (OAuthType.Trim().ToLower() == "bim360")
                    {
                        // True tells the monitoring service that this is the project-level refresh
                        // path.
                        ServicesHelper.PassRefreshBIM360OAuthTokenToMonitoringService(true);
                    }
                    else
                    {
                        // 3. Refresh the token and return the result
                        token = oauthSvc.RefreshTokenForProject(projectId, OAuthType);
                        return (token != null);
                    }
                }
                else
                {
                    _log.Info(OAuthType + " auth token was requested but is not expired.  Skipping...");
                }
            }
            catch (SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _log.Error("RefreshOAuthToken(): An unexpected error occured", ex);
                throw new SoapException("Error Refreshing OAuth Token. See Server Logs for more details.", new System.Xml.XmlQualifiedName("DataError"));
            }
            return true; // no need to refresh the token
        }
    }
}
