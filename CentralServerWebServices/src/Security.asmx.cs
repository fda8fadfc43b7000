/*
 * Exposes SOAP sign-in, SAML hand-off, REST token, and password-reset operations that let a client
 * get an authentication token for a user and machine. Password sign-in and plain authentication
 * share GetRevitUser, which checks the license, decrypts the password, and authenticates. An empty
 * string tells the caller that sign-in failed. The SAML path instead reads a pending request
 * record by id, consumes it once, and issues the same kind of token. GetRESTToken requires a token
 * previously issued here, sent back in the SOAP header. ResetPassword writes a new random password
 * and emails it using a template folder read lazily from system settings.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using CentralServerWebServices.Models.SOAP;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace CentralServerWebServices
{
    /// <summary>
    /// Summary description for Security
    /// </summary>
    [WebService(Namespace = "http://www.Dalrafen.example/Security")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class Security : System.Web.Services.WebService
    {
        /// <summary>
        /// One logger is shared by all instances, named after the declaring type through reflection
        /// rather than a hard-coded type reference.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The next three fields hold lazily loaded system settings; null means the setting has not
        /// been read yet by this instance.
        /// </summary>
        private string _smtpServer;
        private string _smtpPort;
        private string _emailTemplateFolder;

        /// <summary>
        /// ASMX fills this public field from the incoming SOAP header, but only for methods marked
        /// with a matching SoapHeader attribute; GetRESTToken is the only one here.
        /// </summary>
        public DalrafenServiceHeader DalrafenServiceHeader;

        [WebMethod]
        [XmlInclude(typeof(SAMLAuthenticatedUser))]
        [XmlInclude(typeof(WebRESTToken))]
        public string DalrafenSignIn(string userId, string password, string machineName)
        {
            // The password is never logged. Only whether it is blank is recorded, so "   " logs as
            // "empty or null" and anything else as "not showing".
            var webMethodSignature = $"DalrafenSignIn(userId: {userId}, password: {(string.IsNullOrWhiteSpace(password) ? "empty or null" : "not showing")}, machine: {machineName})";

            _Log.Info(webMethodSignature);

            _Log.Debug($"{webMethodSignature} - Attempting to authenticate user and retrieve revit user");

            // GetRevitUser throws a SoapException when no license is available, so that failure
            // reaches the client as a fault rather than as an empty token.
            var revitUserExternalId = GetRevitUser(userId, password);

            if (!string.IsNullOrEmpty(revitUserExternalId))
            {
                _Log.Info($"{webMethodSignature} - Authentication successful, revit user found with id: {revitUserExternalId}. Generating security token for userId and machine name");

                // The token binds the user id to the machine name. GetRESTToken later validates
                // the same user and machine pair, so a client must send back the machine name it
                // signed in with.
                return SecurityHelper.GenerateSecurityToken(userId, machineName);
            }
            else
            {
                _Log.Warn($"DalrafenSignIn() User not found for user: {userId}, machine: {machineName}");

                // An empty string is the only failure signal for a bad user or password. Callers
                // must test for it instead of expecting a fault.
                return string.Empty;
            }
        }

        [WebMethod]
        public string AuthenticateDalrafenUser(string userId, string password)
        {
            // Unlike DalrafenSignIn, this returns the external id itself rather than a token, or
            // an empty string when authentication fails.
            var webMethodSignature = $"AuthenticateDalrafenUser(userId: {userId}, password: {(string.IsNullOrWhiteSpace(password) ? "empty or null" : "not showing")})";
            
            _Log.Info(webMethodSignature);

            return GetRevitUser(userId, password);
        }

        [WebMethod]
        public SAMLAuthenticatedUser GetSAMLResponse(string requestId, string machineName)
        {
            var webMethodSignature = $"GetSAMLResponse(requestId: {requestId}, machineName: {machineName})";
            
            // The license is checked before any database access, so an unlicensed server never
            // touches the SAML request table.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Warn($"{webMethodSignature} - A valid Dalrafen license is unavailable");

                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            var service = new SAMLAuthenticatedService(DatabaseConnectionStrings.DatabaseConnectionString);

            _Log.Info($"{webMethodSignature} - Retrieving SAML authenticated service by requestId");

            // The request record is expected to be written by a separate SAML login flow. The
            // client polls here with the id it started that flow with.
            var requestComplete = service.Get(requestId);

            //if the request is null or the email address is null send an error response to the client
            //this would occur if the client timed out
            if (requestComplete == null || String.IsNullOrEmpty(requestComplete.RevitUserEmail))
            {
                _Log.Warn($"{webMethodSignature} - {(requestComplete == null ? "SAML request not found" : "SAML request not complete")} for requestId: {requestId}");

                throw new SoapException("User not successfully authenticated", new XmlQualifiedName("UnauthorizedUser"));
            }
            else
            {
                _Log.Debug($"{webMethodSignature} - SAML authenticated service retrieved successfully for requestId: {requestId}, deleting SAML authenticated service");

                service.Delete(requestId); // remove the record so that we don't send it to someone else in response to random requests

                // The user email from the completed SAML request becomes the user id in the reply,
                // and the token is generated for that email, not for any name the client supplied.
                SAMLAuthenticatedUser samlUser = new SAMLAuthenticatedUser();

                samlUser.UserId = requestComplete.RevitUserEmail;

                _Log.Info($"{webMethodSignature} - Generating security token for user: {requestComplete.RevitUserEmail} and machine: {machineName}");

                samlUser.AuthenticationToken = SecurityHelper.GenerateSecurityToken(requestComplete.RevitUserEmail, machineName);

                return samlUser;
            }
        }

        /// <summary>
        /// Shared by both password-based methods. It returns the authenticated user's external id,
        /// or an empty string when authentication raises AuthenticationException.
        /// </summary>
        string GetRevitUser(string userId, string password)
        {
            var webMethodSignature = $"GetRevitUser(userId: {userId} password: {(string.IsNullOrWhiteSpace(password) ? "empty or null" : "not showing")}) ";
            
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Warn($"{webMethodSignature} - A valid Dalrafen license is unavailable");

                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            else
            {
                try
                {
                    _Log.Debug($"{webMethodSignature} - Decrypting password");

                    // The client sends the password encrypted with a key shared with this server.
                    // Decryption failures are not AuthenticationException, so they escape the
                    // catch below and propagate to the caller.
                    var decryptPassword = Dalrafen.Tasks.Helpers.EncryptionHelper.Decrypt(password, "ENCRYPTION_KEY_PLACEHOLDER", true);

                    _Log.Debug($"{webMethodSignature} - Attempting to authenticate user");

                    // Success is the normal return of GetAuthenticatedUser. Rejection is signalled
                    // by AuthenticationException, which is handled just below.
                    return AuthenticatedUserFactory.GetAuthenticatedUser(userId, decryptPassword, true).ExternalId;
                }
                catch (AuthenticationException e)
                {
                    // log the failure
                    LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, userId, LogType.Error, "Source: " + HttpContext.Current.Request.UserHostAddress, null);

                    // Besides the database action log, which records the caller's IP address, the
                    // failure is written to log4net with the exception attached.
                    _Log.Error($"{webMethodSignature} - There was an error, it will return empty string. Error: {e.Message}. ", e);

                    //eat the exception, but return an empty result
                    return string.Empty;
                }
            }
        }

        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public WebRESTToken GetRESTToken(string userId) 
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            // The header values must match a token issued by DalrafenSignIn or GetSAMLResponse for
            // the same user name and machine name. The userId parameter is not used; the user
            // always comes from the header.
            if (!SecurityHelper.SecurityTokenValid(this.DalrafenServiceHeader.UserName, this.DalrafenServiceHeader.MachineName, this.DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
            }

            try
            {
                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                
                var revitUser = userService.GetUserByUserName(this.DalrafenServiceHeader.UserName);

                // The OAuth token is built from the header user name and the stored user's
                // external id. Its access token, refresh token, and expiry are copied into the
                // SOAP-serializable reply.
                ThreeLeggedOAuthToken token = new ThreeLeggedOAuthToken(this.DalrafenServiceHeader.UserName, revitUser.ExternalId);

                return new WebRESTToken() { AccessToken = token.AccessToken, RefreshToken = token.RefreshToken, Expires = token.Expires };
            }
            catch (Exception) 
            {
                // Every failure in lookup or token creation becomes one generic InternalError
                // fault. The original exception is discarded here, not logged by this method.
                throw new SoapException("Unable to retrieve/generate token - check logs.", new XmlQualifiedName("InternalError"));
            }

        }

        [WebMethod]
        public string ResetPassword(string userId)
        {
            var userRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");

                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            // userId is treated as an email address. Each check below returns a user-facing
            // message string, and an empty string means the reset succeeded.
            var user = userRepository.GetUserByEmail(userId);
            
            if (user != null)
            {
                if (!user.Disabled)
                {
                    // An account with no expiry date never expires. Otherwise the expiry must be
                    // later than the current local time.
                    if (!user.Expires.HasValue || (user.Expires.HasValue && user.Expires.Value > DateTime.Now))
                    {
                        // Accounts authenticated through Active Directory are refused, since their
                        // password is not the one stored here.
                        if (!user.ActiveDirectoryEnabled)
                        {
                            string allowedChars = "abcdefghijklmnopqrstuvwxyz0123456789";
                            string randomPassword = "";

                            using (var random = new RNGCryptoServiceProvider())
                            {
                                // Builds a 5-character password from the 36 allowed characters,
                                // each chosen independently by GetRandomIndex.
                                for (int i = 0; i < 5; i++)
                                {
                                    int x = GetRandomIndex(random, allowedChars.Length);
                                    randomPassword += allowedChars.Substring(x, 1);
                                }
                            }

                            // Only the value returned by GeneratePassword is stored. The plain
                            // randomPassword survives only long enough to be put in the email.
                            user.Password = SecurityHelper.GeneratePassword(randomPassword);

                            // The change is persisted before the email is attempted, so if sending
                            // fails the old password is already gone.
                            userRepository.Save();

                            //send email
                            Dictionary<string, string> emailTokens = new Dictionary<string, string>();
                            emailTokens["firstname"] = user.Firstname;
                            emailTokens["password"] = randomPassword;
                            // The template presumably refers to these keys. serverurl gives the
                            // scheme, host, and port of the current request.
                            emailTokens["serverurl"] = GetBaseUrl();

                            if (EmailHelper.SendEmail(DatabaseConnectionStrings.DatabaseConnectionString, this.EmailTemplateFolder, EmailType.PasswordReminder, user.Email, emailTokens))
                            {
                                return "";
                            }
                            else
                            {
                                return "Your password could not be sent, please contact your administrator.";
                            }
                        }
                        else
                        {
                            return "Active directory passwords cannot be reset.";
                        }
                    }
                    else
                    {
                        return "Your user account has been expired.";
                    }
                }
                else
                {
                    return "Your user account has been disabled.";
                }
            }
            else
            {
                return "Your e-mail could not be found.";
            }
        }

        /// <summary>
        /// Turns 4 cryptographically random bytes into an unsigned 32-bit value and reduces it
        /// modulo length. For example, a value of 100 with length 36 gives 28, which selects '2'
        /// from the allowed characters.
        /// </summary>
        private static int GetRandomIndex(RandomNumberGenerator random, int length)
        {
            var buffer = new byte[4];
            random.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)length);
        }

        private string GetBaseUrl()
        {
            var index = HttpContext.Current.Request.Url.ToString().ToLower().IndexOf(HttpContext.Current.Request.Url.AbsolutePath.ToLower());

            var baseUrl = HttpContext.Current.Request.Url.ToString().Substring(0, index);

            // Checks the second-to-last character; when it is a slash, the last character is
            // dropped.
            if (baseUrl.Substring(baseUrl.Length - 2, 1) == "/")
            {
                return baseUrl.Substring(0, baseUrl.Length - 1);
            }
            else
            {
                return baseUrl;
            }
        }

        /// <summary>
        /// Read from the "Smtp Server" system setting on first access and then cached in this
        /// instance.
        /// </summary>
        public string SmtpServer
        {
            get
            {
                //this is to prevent the database from being called on every invoke as it never changes
                if (this._smtpServer == null)
                {
                    // TrimEnd followed by one appended backslash ensures exactly one trailing
                    // backslash, however many the stored value had.
                    this._smtpServer = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Smtp Server").TrimEnd('\\') + '\\';
                }

                return this._smtpServer;
            }
        }
        /// <summary>
        /// Read from the "Smtp Port" system setting on first access and cached the same way. It
        /// receives the same trailing-backslash treatment as the other settings.
        /// </summary>
        public string SmtpPort
        {
            get
            {
                //this is to prevent the database from being called on every invoke as it never changes
                if (this._smtpPort == null)
                {
                    this._smtpPort = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Smtp Port").TrimEnd('\\') + '\\';
                }

                return this._smtpPort;
            }
        }
        /// <summary>
        /// ResetPassword passes this folder to EmailHelper. Because of the normalisation below, it
        /// always ends in a single backslash, so file names can be appended directly.
        /// </summary>
        public string EmailTemplateFolder
        {
            get
            {
                //this is to prevent the database from being called on every invoke as it never changes
                if (this._emailTemplateFolder == null)
                {
                    this._emailTemplateFolder = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Email Template Folder").TrimEnd('\\') + '\\';
                }

                return this._emailTemplateFolder;
            }
        }
    }
}
