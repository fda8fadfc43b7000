/*
 * Manages service accounts held on a remote authentication API and mirrors them as OauthToken
 * records. CreateAccount calls the remote create endpoint, builds a token record from the returned
 * id and key pair, fetches an access token with those keys, and only then inserts the record.
 * RotateKeys swaps the key pair on an existing record and refreshes its token. Every outbound call
 * posts JSON to a base URL read from app settings (or the built-in default) and carries date,
 * nonce and HMAC headers from SetupHmacSignature. Create and rotate failures throw
 * ApplicationException, token fetch failures only mark the record invalid, and disable reports
 * success as a bool.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Globals;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// Keeps no per-call state beyond the two repositories built in the constructor; each remote
    /// call creates its own RestClient.
    /// </summary>
    public class SecureServiceAccountService
    {
        /// <summary>
        /// Used only when the app setting for the authentication API URL is absent, through the ??
        /// fallback in each call method.
        /// </summary>
        private const string DefaultAuthenticationApiUrl = "https://auth.example";

        private string _databaseConnectionString;
        private string _projectDatabaseConnectionString;

        private IOauthIdentifierDataRepository _oauthIdentifierDataRepository;
        private IOauthTokenDataRepository _oauthTokenDataRepository;

        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public SecureServiceAccountService(string databaseConnectionString, string projectDatabaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectDatabaseConnectionString = projectDatabaseConnectionString;

            // Both repositories are built from the first connection string; the project connection
            // string is only stored.
            _oauthIdentifierDataRepository = new OauthIdentifierDataRepository(databaseConnectionString);
            _oauthTokenDataRepository = new OauthTokenDataRepository(databaseConnectionString);
        }

        /// <summary>
        /// Counts only tokens whose TokenType equals the string CreateAccount stamps on new
        /// records, so tokens of other types are excluded.
        /// </summary>
        public int GetAccountCount()
        {
            return _oauthTokenDataRepository.GetAll().Where(t => t.TokenType == "ADSKSSA").Count();
        }

        /// <summary>
        /// Order matters here: the remote account must exist before a token can be requested with
        /// its keys. The record is inserted only after GetNewSSAToken has filled AuthToken, Expires
        /// and InvalidToken. If the create call throws, nothing is stored; if the token fetch
        /// fails, the record is still inserted with InvalidToken set.
        /// </summary>
        public OauthToken CreateAccount(string userId, string firstName, string lastName)
        {
            string serverGuid = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "SystemGuid");
            // Looked up by name; its Id links the new token to this identifier and scopes the
            // primary check below.
            var bim360OAuthId = _oauthIdentifierDataRepository.GetByName("BIM360");

            JObject Account = CreateAutodeskAccount(serverGuid, userId, firstName, lastName);

            _Log.Info("Creating new SSA Token for: BIM360");

            var oauthToken = new OauthToken();
            oauthToken.OauthIdentifierId = bim360OAuthId.Id;
            // The count is taken before Insert, so with two existing tokens for this identifier
            // the new one gets IsPrimary false.
            oauthToken.IsPrimary = _oauthTokenDataRepository.GetAllByOAuthIdentifier(bim360OAuthId.Id).Count == 0; //If this is the first SSA token, set it to primary;
            // A missing JSON property yields null through ?. instead of throwing.
            oauthToken.AutodeskOxygenId = Account["AutodeskOxygenId"]?.ToString();
            oauthToken.KeyId = Account["KeyId"]?.ToString();
            oauthToken.PrivateKey = Account["PrivateKey"]?.ToString();
            oauthToken.SSAEmailAddress = Account["Email"]?.ToString();
            oauthToken.SSAFirstName = firstName;
            oauthToken.SSALastName = lastName;
            oauthToken.TokenType = "ADSKSSA";

            // The remote account id is passed as the first argument, not the caller's userId;
            // userId is recorded only as AuthenticatedBy.
            GetNewSSAToken(oauthToken.AutodeskOxygenId, Account["KeyId"]?.ToString(), Account["PrivateKey"]?.ToString(), oauthToken);

            oauthToken.AuthenticatedBy = userId;

            return _oauthTokenDataRepository.Insert(oauthToken);
        }

        /// <summary>
        /// Fills the passed token in place and never throws. Any exception from the call or the
        /// parsing sets InvalidToken true, and fields assigned before the failure keep their new
        /// values.
        /// </summary>
        private void GetNewSSAToken(string userId, string keyId, string privateKey, OauthToken oauthToken)
        {
            try
            {
                JObject SSAToken = GetToken(userId, keyId, privateKey);

                oauthToken.AuthToken = SSAToken["access_token"]?.ToString();

                // For example, expires_in 3600 gives now plus one hour in UTC, a negative value
                // gives the fifty-year fallback, and an absent or null property leaves Expires
                // null.
                var expiresIn = SSAToken["expires_in"]?.Value<int?>();
                if(expiresIn.HasValue)
                {
                    if (expiresIn.Value >= 0)
                    {
                        oauthToken.Expires = DateTime.UtcNow.AddSeconds(expiresIn.Value);
                    }
                    else
                    {
                        //no usable expiration time, set it to 50 years from now.
                        oauthToken.Expires = DateTime.UtcNow.AddYears(50);
                    }
                }
                else
                {
                    oauthToken.Expires = null;
                }
                
                oauthToken.InvalidToken = false;
            }
            catch (Exception ex)
            {
                oauthToken.InvalidToken = true;
                _Log.Error("Error when retrieving token for SSA during account creating. Saving account without token.", ex);
            }
        }

        /// <summary>
        /// Loads the record, gets a new key pair from the remote API, stores it on the record and
        /// fetches a fresh access token with it before calling Save. If the rotate call throws,
        /// Save is never reached and the stored keys stay unchanged. A failed token fetch is still
        /// saved, with InvalidToken set.
        /// </summary>
        public void RotateKeys(int oauthTokenId)
        {
            OauthToken oauthToken = _oauthTokenDataRepository.Get(oauthTokenId);

            JObject Account = RotateKeys(oauthToken.AutodeskOxygenId, oauthToken.KeyId);

            oauthToken.KeyId = Account["KeyId"]?.ToString();
            oauthToken.PrivateKey = Account["PrivateKey"]?.ToString();

            // Must run after the key fields are replaced, because it requests the token with the
            // new pair.
            GetNewSSAToken(oauthToken.AutodeskOxygenId, oauthToken.KeyId, oauthToken.PrivateKey, oauthToken);

            _oauthTokenDataRepository.Save();
        }

        /// <summary>
        /// Returns only the remote call's result; the local token record is neither changed nor
        /// deleted here.
        /// </summary>
        public bool DisableAccount(int oauthTokenId)
        {
            OauthToken oauthToken = _oauthTokenDataRepository.Get(oauthTokenId);
            return DisableAccount(oauthToken);
        }

        public bool DisableAccount(OauthToken oauthToken)
        {
            string serverGuid = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "SystemGuid");

            return DisableAccount(oauthToken.AutodeskOxygenId, serverGuid);
        }


        /// <summary>
        /// A non-OK status throws, and GetNewSSAToken relies on that to mark the token invalid.
        /// </summary>
        private JObject GetToken(string AutodeskOxygenId, string keyId, string privateKey)
        {
            var call = "GetToken()";

            String authenticationApiUrl = ConfigurationManager.AppSettings["DalrafenAuthenticationApiUrl"] ?? DefaultAuthenticationApiUrl;
            _Log.Info(call);
            var client = new RestClient(authenticationApiUrl);

            var request = new RestRequest("/api/SSA/GetToken", Method.POST);
            request.AddHeader("Content-Type", "application/json");

            // The property names become the JSON keys; the shorthand AutodeskOxygenId takes its
            // name from the parameter.
            var body = new { AutodeskOxygenId, KeyId = keyId, PrivateKey = privateKey };

            request.AddJsonBody(body);

            // The signature is computed over this JsonConvert text, which is produced separately
            // from the body RestSharp serializes in AddJsonBody. Both come from the same anonymous
            // object, so a change to that object affects body and signature together.
            var serializedBody = JsonConvert.SerializeObject(body);
            SetupHmacSignature(request, serializedBody);

            // Joins the header parameters as name: value pairs (Content-Type, X-UTC-Date, X-Nonce
            // and X-HMAC) for the log line below.
            var headersString = string.Join(",", request.Parameters.Where(p => p.Type == ParameterType.HttpHeader).Select(p => string.Format("{0}: {1}", p.Name, p.Value)));
            _Log.Info(string.Format("{0}. Calling to URL: {1}, VERB: {2}, Resource: {3}, Headers: {4}", call, authenticationApiUrl, request.Method, request.Resource, headersString));
            var response = client.Execute(request);
            var content = response.Content;
            _Log.Info(string.Format("{0}. Status Code: {1}", call, response.StatusCode));

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JObject.Parse(content);
            }
            else
            {
                _Log.Error("Error getting token.");
                if(response.ErrorException != null)
                {
                    _Log.Error("Exception occurred while calling GetToken", response.ErrorException);
                }                
                throw new ApplicationException("Invalid GetToken Status: " + response.StatusCode.ToString());
            }
        }

        /// <summary>
        /// Returns the parsed JSON from which CreateAccount reads the account id, key id, private
        /// key and email; any non-OK status throws without logging the response body.
        /// </summary>
        private JObject CreateAutodeskAccount(string serverGuid, string userId, string firstName, string lastName)
        {
            var call = "CreateAccount(" + userId + ")";

            String authenticationApiUrl = ConfigurationManager.AppSettings["DalrafenAuthenticationApiUrl"] ?? DefaultAuthenticationApiUrl;
            _Log.Info(call);
            var client = new RestClient(authenticationApiUrl);

            var request = new RestRequest("/api/SSA/Create", Method.POST);
            request.AddHeader("Content-Type", "application/json");

            var body = new { ServerGuid = serverGuid, UserGuid = userId, FirstName = firstName, LastName = lastName };

            request.AddJsonBody(body);

            var serializedBody = JsonConvert.SerializeObject(body);
            SetupHmacSignature(request, serializedBody);

            _Log.Info(string.Format("{0}. Calling URL: {1}, VERB: {2}, Resource: {3}", call, authenticationApiUrl, request.Method, request.Resource));
            var response = client.Execute(request);
            var content = response.Content;
            _Log.Info(string.Format("{0}. Status Code: {1}", call, response.StatusCode));

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JObject.Parse(response.Content);
            }
            else
            {
                throw new ApplicationException("There was an issue creating a Secure Service Account");
            }
        }

        /// <summary>
        /// Unlike the other calls, this one never throws on a non-OK status. It logs the response
        /// content and returns true only for 200 OK.
        /// </summary>
        private bool DisableAccount(string AutodeskOxygenId, string serverGuid)
        {
            var call = "DisableAccount(" + AutodeskOxygenId + ", " + serverGuid + ")";

            String authenticationApiUrl = ConfigurationManager.AppSettings["DalrafenAuthenticationApiUrl"] ?? DefaultAuthenticationApiUrl;
            _Log.Info(call);
            var client = new RestClient(authenticationApiUrl);

            var request = new RestRequest("/api/SSA/Disable", Method.POST);
            request.AddHeader("Content-Type", "application/json");

            var body = new { AutodeskOxygenId, ServerGuid = serverGuid };

            request.AddJsonBody(body);

            var serializedBody = JsonConvert.SerializeObject(body);
            SetupHmacSignature(request, serializedBody);

            _Log.Info(string.Format("{0}. Calling URL: {1}, VERB: {2}, Resource: {3}", call, authenticationApiUrl, request.Method, request.Resource));
            var response = client.Execute(request);
            var content = response.Content;
            _Log.Info(string.Format("{0}. Status Code: {1}, Content: {2}", call, response.StatusCode, content));

            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Returns the parsed response that holds the new KeyId and PrivateKey; a non-OK status
        /// throws with the account id in the message.
        /// </summary>
        private JObject RotateKeys(string AutodeskOxygenId, string keyId)
        {
            var call = "RotateKeys(" + AutodeskOxygenId + ", " + keyId + ")";

            String authenticationApiUrl = ConfigurationManager.AppSettings["DalrafenAuthenticationApiUrl"] ?? DefaultAuthenticationApiUrl;
            _Log.Info(call);
            var client = new RestClient(authenticationApiUrl);

            var request = new RestRequest("/api/SSA/RotateKeys", Method.POST);
            request.AddHeader("Content-Type", "application/json");

            var body = new { AutodeskOxygenId, KeyId = keyId };

            request.AddJsonBody(body);

            var serializedBody = JsonConvert.SerializeObject(body);
            SetupHmacSignature(request, serializedBody);

            _Log.Info(string.Format("{0}. Calling URL: {1}, VERB: {2}, Resource: {3}", call, authenticationApiUrl, request.Method, request.Resource));
            var response = client.Execute(request);
            var content = response.Content;
            _Log.Info(string.Format("{0}. Status Code: {1}", call, response.StatusCode));

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JObject.Parse(response.Content);
            }
            else
            {
                throw new ApplicationException("There was an issue rotating keys for a Secure Service Account: " + AutodeskOxygenId);
            }
        }

        /// <summary>
        /// Adds three headers per request: the current UTC time in round-trip "o" format, a fresh
        /// GUID as nonce, and the HMAC over body, secret, date and nonce. The date and nonce
        /// strings handed to GenerateHmac are the exact header values, so the signed input matches
        /// what the headers carry.
        /// </summary>
        private void SetupHmacSignature(RestRequest request, string body)
        {
            // Calculate the HMAC signature
            var content = body;
            var utcDate = DateTime.UtcNow.ToString("o") ;
            var nonce = Guid.NewGuid().ToString();
            var secretKey = SystemSettingsHelper.GetSystemSetting("SSASharedKey");
            request.AddHeader("X-UTC-Date", utcDate);
            request.AddHeader("X-Nonce", nonce);
            request.AddHeader("X-HMAC", GenerateHmac(content, secretKey, utcDate, nonce));
        }

        /// <summary>
        /// Concatenates body, secret, date and nonce in that order and computes an HMAC-SHA256
        /// keyed with the same secret's UTF-8 bytes. The 32-byte digest becomes a 44-character
        /// Base64 string, and reordering the parts changes every signature.
        /// </summary>
        private string GenerateHmac(string content, string secretKey, string utcDate, string nonce)
        {
            var message = content + secretKey + utcDate + nonce;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey)))
            {
                var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(message));
                return Convert.ToBase64String(hash);
            }
        }
    }
}
