/*
 * Keeps one stored OAuth token row current by loading it from the database through a data context,
 * refreshing it over HTTP with RestSharp, writing back the new values, and flipping the row's
 * invalid flag while raising or clearing a host system alert. RefreshAuthToken is the main path:
 * it reloads the row through GetAuthToken, returns it if still unexpired, applies back-off rules
 * kept in _refreshTokenFailure and TotalRefreshFailures, then, under a static lock, reloads once
 * more and calls GenerateToken. GenerateToken sends either an HMAC-signed POST (tokens flagged
 * IsSSA) or a GET carrying the refresh token in a header, and saves the result through
 * SaveAuthToken. State shared between calls is the failure record, the failure counter, the cached
 * Token and the optional notifier; the lock is shared by every instance in the process.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

using Dalrafen.OAuth;
using log4net;

namespace Telsavia.Tasks.DataAccess
{
    /// <summary>
    /// Keeps one stored OAuth token row usable: the row whose Id is _tokenId under the "BIM360"
    /// identifier. It reads the row, refreshes it through the address in _brisanixOAuth, and flags it
    /// invalid with alerts when refreshing keeps failing.
    /// </summary>
    internal class OAuthTokenDataAccess : ITokenDataAccess
    {
        #region Private Variables
        /// <summary>
        /// Static, so one lock serialises token generation for every instance in the process, not
        /// just for this token row.
        /// </summary>
        static readonly object _lockGenerateToken = new object();
        /// <summary>
        /// Any value of zero or below makes getOAuthToken return null, so no row is ever read,
        /// saved or flagged.
        /// </summary>
        private readonly int _tokenId = -1;
        private readonly string _connStr;
        private readonly Settings _settings;
        /// <summary>
        /// Base address for every RestClient built here; while a debugger is attached, a value that
        /// parses as a TestRefreshTypes name switches GenerateToken to the test path.
        /// </summary>
        private readonly string _brisanixOAuth;
        private readonly bool _isPrimary;
        private readonly string _authenticatedBy;
        private readonly string _alias;

        /// <summary>
        /// Null means no recent failure. It is set with the current UTC time when generation
        /// throws, and cleared on a successful save, when the stored row is found unexpired, or
        /// once HoursToWaitToRetry has passed.
        /// </summary>
        private RefreshTokenFailure _refreshTokenFailure;
        /// <summary>
        /// Only created when the constructor's first load succeeds; until then every use goes
        /// through ?. and sends nothing.
        /// </summary>
        private Alerts.OAuthNotification _oAuthNotify = null;

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Public Properties
        public bool GenerateTokenThroughWeb => false;
        /// <summary>
        /// Passed to the retry helper in SaveAuthToken together with the 1000 argument.
        /// </summary>
        public int NumberOfRetries => 3;
        public int WaitTimeInSeconds => 3;
        public int TokenIdentifier
        {
            get { return _tokenId; }
            set { value = _tokenId; }
        }

        public int TotalRefreshFailures { get; set; }
        /// <summary>
        /// Back-off window of 30 minutes after a failed refresh before RefreshAuthToken tries
        /// again.
        /// </summary>
        public double HoursToWaitToRetry => 0.5;
        /// <summary>
        /// True after two counted failures; the bad-request path sets the counter straight to 3 so
        /// this becomes true at once.
        /// </summary>
        public bool MaxRefreshFailures => (TotalRefreshFailures >= 2);
        public Token Token { get; private set; }
        public string AuthenticatedBy => _authenticatedBy;
        public bool IsPrimary => _isPrimary;
        public string PrintableInfo => $"({PrintableInfoNoParams})";

        /// <summary>
        /// Joins the set parts in a fixed order. Example: id 7, authBy "svc", primary, alias "main"
        /// gives "7, svc (Primary), main", and PrintableInfo wraps that as "(7, svc (Primary),
        /// main)".
        /// </summary>
        public string PrintableInfoNoParams
        {
            get
            {
                string outString = "";
                if (_tokenId > 0)
                {
                    if (!string.IsNullOrEmpty(outString))
                    {
                        outString += ", ";
                    }
                    outString += _tokenId.ToString();
                }
                if (!string.IsNullOrEmpty(_authenticatedBy))
                {
                    if (!string.IsNullOrEmpty(outString))
                    {
                        outString += ", ";
                    }
                    outString += _authenticatedBy;
                }
                if (_isPrimary)
                {
                    if (!string.IsNullOrEmpty(outString))
                    {
                        // The primary marker is joined with a space, not a comma, so it reads as a
                        // qualifier on the part before it.
                        outString += " ";
                    }
                    outString += "(Primary)";
                }
                if (!string.IsNullOrEmpty(_alias))
                {
                    if (!string.IsNullOrEmpty(outString))
                    {
                        outString += ", ";
                    }
                    outString += _alias;
                }
                return outString;

            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the configuration, then loads the row at once. If that load fails, the
        /// constructor returns before creating _oAuthNotify, so later notification calls on this
        /// instance do nothing.
        /// </summary>
        public OAuthTokenDataAccess(string connStr, Settings settings, string oAuthHttpAddress, int Id, bool isPrim, string authBy, string alias, bool onStartup = false)
        {
            _connStr = connStr;
            _settings = settings;
            _brisanixOAuth = oAuthHttpAddress;
            _tokenId = Id;
            _isPrimary = isPrim;
            _authenticatedBy = authBy;
            _alias = alias;
            TotalRefreshFailures = 0;

            // This load also caches Token and, when the row is missing or incomplete without a
            // reported exception, flags it invalid and raises the system alert.
            ITokenResult oResult = getAuthToken();
            if (!oResult.Success)
            {
                // Token may be set to Valid in the constructor, even if it's not.  
                // When GetAuthToken is already called, it will refresh it and set the validity at that time.
                return;
            }

            _oAuthNotify = new Alerts.OAuthNotification(connStr, _settings);

            if (_tokenId <= 0)
            {
                _log.Warn("No Token identifier found! " + PrintableInfo);
            }

            // Token.Invalid mirrors the row's InvalidToken column; the notice is sent only when
            // onStartup is true, so later constructions stay quiet.
            if (oResult.Token.Invalid && onStartup)
            {
                _oAuthNotify.Send(PrintableInfo);
            }

            _log.Info($"Refreshing oAuth address: {_brisanixOAuth}");
            _log.Info($"Initialize Auth Token Data Access for {PrintableInfo}");
        }
        #endregion

        #region ITokenDataAccess
        /// <summary>
        /// Loads into a fresh Token and returns a failed result with no token when the row can't be
        /// used. Failures that came without an exception from getOAuthToken (missing row, empty
        /// access token, missing refresh token, or an error inside getLatestAuthToken) flag the row
        /// invalid. A lookup exception leaves the flag as it is.
        /// </summary>
        private ITokenResult getAuthToken()
        {
            Token t = new Token();
            if (!getLatestAuthToken(t, out var exception))
            {
                if (exception == null)
                {
                    SetOAuthIdentifierValid(false, true);
                }
                return new TokenResult() { Success = false, Token = null };
            }

            // If another thread or process has already stored a fresh token, an earlier failure no
            // longer applies, so the back-off record is dropped.
            if (_refreshTokenFailure != null && !t.IsExpired())
            {
                _log.Debug($"Reset token failure with valid oAuth token found in the database");
                _refreshTokenFailure = null;
            }

            if (t != null)
            {
                Token = t;
                // The failure counter is reset only when the stored token is both unexpired and
                // not flagged invalid.
                if (!t.IsExpired() && !t.Invalid)
                {
                    TotalRefreshFailures = 0;
                }
            }

            return new TokenResult() { Success = true, Token = t };
        }

        public ITokenResult GetAuthToken()
            => getAuthToken();

        /// <summary>
        /// Explicit interface form that casts to the concrete Token before saving; the overload
        /// below does the real work.
        /// </summary>
        ITokenResult ITokenDataAccess.SaveAuthToken(IToken t)
        {
            Token token = t as Token;
            return SaveAuthToken(token);
        }
        /// <summary>
        /// Retries saveToken with NumberOfRetries (3) and the 1000 argument, logging the helper's
        /// messages at Info. The result carries the token only when the save succeeded.
        /// </summary>
        public ITokenResult SaveAuthToken(Token t)
        {
            bool saved = Helpers.RetryHelper.RetryOnException(() => saveToken(t), NumberOfRetries, 1000, (msg, b) => _log.Info(msg));

            // Return successful with token on successful save, and update the DB OAuth token to valid
            if (saved)
            {
                // A successful save marks the row valid, which also clears the system alert and
                // resets the notifier, and drops any back-off record.
                SetOAuthIdentifierValid(true, true);
                _refreshTokenFailure = null;
                t.Invalid = false;
                return new TokenResult() { Success = true, Token = t };
            }

            // Return unsuccessful with no token on failure to save, and update the DB OAuth token to Invalid
            if (t.SupportsRefreshToken)
            {
                _log.Warn($"Unable to refresh OAuth token!  Setting to invalid! Invalid Token: {_tokenId.ToString()}");
                SetOAuthIdentifierValid(false, true);
                t.Invalid = true;
            }
            else
            {
                _log.Warn($"SSA OAuth token did not properly refresh, Skipping setting it invalid: {_tokenId.ToString()}");
            }

            return new TokenResult() { Success = false, Token = null };
        }

        /// <summary>
        /// Returns a successful result with a token, a failed result, or null. Null comes from the
        /// back-off checks and from any exception caught at the end, so callers must handle all
        /// three.
        /// </summary>
        public ITokenResult RefreshAuthToken(IToken currentToken)
        {
            try
            {
                ITokenResult res = GetAuthToken();

                // Return a good, unexpired token from the database
                if (res.Success && !res.Token.IsExpired) return res;

                // Back-off rules apply only when a failure is on record and the token type
                // supports refresh tokens.
                if (_refreshTokenFailure != null && res.Token.SupportsRefreshToken)
                {
                    if (MaxRefreshFailures == true)
                    {
                        _log.Error($"Refresh token failed more times than allowed. Please Reauthorize Token {PrintableInfo} on the host.");
                        return null;
                    }

                    // Example: a failure at 10:00 UTC and a call at 10:20 gives 0.33 hours, which
                    // is not above 0.5, so it waits and returns null. A call at 10:31 gives about
                    // 0.52, so the record is cleared and the refresh goes ahead.
                    if ((DateTime.UtcNow - _refreshTokenFailure.FailedOnDate).TotalHours > HoursToWaitToRetry)
                    {
                        _log.Info("Reset Expired token failure status." + PrintableInfo);
                        _refreshTokenFailure = null;
                    }
                    else
                    {
                        _log.Info($"Refresh token failed less than {HoursToWaitToRetry} hours ago. Waiting to try later... {PrintableInfo}");
                        return null;
                    }
                }

                // Double-checked pattern: the row is read again inside the lock, so a thread that
                // waited here uses a token another thread just saved instead of refreshing twice.
                lock (_lockGenerateToken)
                {
                    // Three attempts four seconds apart; BadRequestException is passed to the
                    // helper as a special type, and the catch below handles it on its own.
                    int retries = 3;
                    TimeSpan timeBetween = TimeSpan.FromSeconds(4);
                    IToken newToken = null;

                    // Reload the token from the database again, just incase another thread updated it since we last
                    // Refreshed it.
                    res = GetAuthToken();
                    if (res.Success && !res.Token.IsExpired)
                    {
                        return res;
                    }

                    _log.Info($"Refreshing expired token {PrintableInfo}");
                    // Perform the refresh token re-try operation
                    try
                    {
                        Dalrafen.SkyScraperApiProxy.RetryHelper.RetryOnException(retries, timeBetween, () =>
                            {
                                // Passing this makes GenerateToken save the new token through
                                // SaveAuthToken on this same row.
                                newToken = GenerateToken(res.Token, _brisanixOAuth, this);
                            }, new List<Type>() { typeof(BadRequestException) });
                    }
                    catch (BadRequestException bre)
                    {
                        // A bad request means the refresh was rejected. The row is flagged invalid
                        // and the counter is pushed past the limit, so later calls stop at the
                        // MaxRefreshFailures check once back-off applies.
                        _log.Error($"Bad Request exception when refreshing token: {bre.Message}");
                        _refreshTokenFailure = new RefreshTokenFailure()
                        {
                            FailedOnDate = DateTime.UtcNow
                        };
                        TotalRefreshFailures = 3;     // Set the failure to max, so it doesn't try again.
                        SetOAuthIdentifierValid(false, true);
                        return new TokenResult() { Success = false, FailureType = TokenResult.eFailureType.ResfreshTokenExpired, Token = null };
                    }
                    catch
                    {
                        // Any other failure counts one and rethrows to the outer catch. Example:
                        // the first failure makes the counter 1 and returns null; a second one
                        // after the 30-minute wait makes it 2, and the outer catch then flags the
                        // row invalid.
                        _refreshTokenFailure = new RefreshTokenFailure()
                        {
                            FailedOnDate = DateTime.UtcNow
                        };
                        TotalRefreshFailures += 1;
                        throw;                      // Don't know what happened, we'll throw the exception so calling classes know that something went wrong.
                    }
                    // Reached only when the helper finished without throwing.
                    TotalRefreshFailures = 0;   // Reset total failures to zero to clear out the system

                    // GenerateToken hands back the same token object on a transport error or a 5xx
                    // status, so its expiry is unchanged and this branch reports failure.
                    if (newToken != null && res.Token.ExpireDate != newToken.ExpireDate)
                    {
                        // Validate that the expiration date of the Token in the database has changed
                        _log.Info($"Token refreshed successfully  {PrintableInfo}");
                        return new TokenResult() { Success= true, Token = newToken };
                    }
                    else
                    {
                        return new TokenResult() { Success = false, Token = null };
                    }
                }
            }
            catch (Exception)
            {
                // Also catches exceptions from the reads above, such as a failed reload; the row
                // is flagged invalid only once the failure limit is reached.
                if (MaxRefreshFailures)
                {
                    _log.Error($"Max Refresh failures occured.  Do not try again! {PrintableInfo}");
                    SetOAuthIdentifierValid(false, true);
                }
                return null;
            }
        }
        #endregion

        #region Common Functions

        /// <summary>
        /// Opens its own context. It sends or clears the host alert on every call, keyed by token
        /// id, even when the stored state is unchanged; the row, email notice and reset only change
        /// when the state flips. Exceptions are logged at Debug and swallowed.
        /// </summary>
        internal void SetOAuthIdentifierValid(bool valid = false, bool sendMsg = true)
        {
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    _log.Debug($"Setting BIM360 Token: {_tokenId.ToString()} State to: {(valid ? "valid" : "NOT valid")}");

                    // A missing row or lookup failure exits before any alert is sent.
                    OauthToken ot = getOAuthToken(context, out var exp);
                    if (ot == null)
                    {
                        if (exp != null)
                        {
                            _log.Warn($"Encountered exception when setting Oauth token state to {(valid ? "valid" : "NOT valid")}", exp);
                        }
                        return;
                    }

                    HostApi.SystemAlerts sysHostAlert = new HostApi.SystemAlerts(new HostApiSettings(_settings));

                    // Update SystemAlerts
                    if (!valid)
                    {
                        sysHostAlert.Send(new HostApi.SystemAlert()
                        {
                            CategoryId = HostApi.SystemAlertConsts.AlertCategory.HostServer,
                            Context = $"BIM360_{_tokenId}",
                            CreatedBy = "Monitoring",
                            Message = "BIM360 Token is NOT valid for : " + PrintableInfo,
                            TypeId = HostApi.SystemAlertConsts.AlertType.HostLostToken
                        });
                    }
                    else
                    {
                        sysHostAlert.Clear(new HostApi.SystemAlertCleared()
                        {
                            CategoryId = HostApi.SystemAlertConsts.AlertCategory.HostServer,
                            Context = $"BIM360_{_tokenId}",
                            TypeId = HostApi.SystemAlertConsts.AlertType.HostLostToken,
                            ClearedBy = "Monitoring",
                        });
                    }

                    // InvalidToken equal to !valid means the row already has the requested state.
                    // Example: valid=true with InvalidToken=false returns here.
                    if (ot.InvalidToken == !valid)
                    {
                        _log.Debug($"Token already set to status: {(valid ? "valid" : "NOT valid")}");
                        return;
                    }

                    Token t = new Token()
                    {
                        AccessToken = ot.AuthToken,
                        RefreshToken = ot.RefreshToken,
                        ExpireDate = ot.Expires.Value,
                        Alias = ot.Alias
                    };

                    if (string.IsNullOrEmpty(t.Alias))
                    {
                        t.Alias = ot.AuthenticatedBy;
                    }

                    // The state is written and submitted before the notifier runs, so a notifier
                    // failure can't leave the row unchanged.
                    ot.InvalidToken = !valid;
                    context.SubmitChanges();
                    // sendMsg only suppresses the failure email; becoming valid always resets the
                    // notifier.
                    if (valid)
                    {
                        _oAuthNotify?.ResetEmail();
                    }
                    else if (sendMsg)
                    {
                        _oAuthNotify?.Send(PrintableInfo);
                    }
                }
                catch (Exception e)
                {
                    _log.Debug($"SetOAuthIdentifierInvalid(): Unable to set OAuth Identifier Invalid Token: {_tokenId.ToString()}", e);
                }
            }
        }
        

        /// <summary>
        /// Signs content, key, timestamp and nonce concatenated in that order, with the UTF-8 key
        /// bytes as the HMAC-SHA256 key. The result is the Base64 text of the 32-byte hash (44
        /// characters), so the receiver must rebuild the same string in the same order.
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

        /// <summary>
        /// Works only for tokens flagged IsSSA and returns null for all others. It also returns
        /// null on a transport error or 5xx, throws BadRequestException on 400 and a general
        /// exception on other non-OK codes. The tokenDataAccess argument is only checked for null;
        /// the new keys are always saved to this instance's row.
        /// </summary>
        public IToken RotateSsaKeys(IToken currentToken, string brisanixOAuth, ITokenDataAccess tokenDataAccess)
        {
            try
            { 
                if (currentToken.IsSSA)
                {
                    var ssaApi = new RestClient(brisanixOAuth);

                    // Create a request to retrieve the token
                    var request = new RestRequest();

                    // The shared key comes from settings and is decrypted; an empty result throws,
                    // which the catch below logs and rethrows.
                    var sharedKey = _settings.unEncrypt(_settings.Get("SSASharedKey", ""));
                    if (string.IsNullOrEmpty(sharedKey))
                    {
                        throw new Exception("Error retrieving SSASharedKey from the database.");
                    }

                    var ssaDetails = new SSADetails()
                    {
                        AutodeskOxygenId = currentToken.AutodeskOxygenId,
                        KeyId = currentToken.KeyId,
                        PrivateKey = currentToken.PrivateKey
                    };

                    var content = JsonSerializer.Serialize(ssaDetails);
                    request.Resource = $"/API/SSA/RotateKeys";
                    request.Method = Method.POST;
                    // Generate HMAC parameters
                    var utcDate = DateTime.UtcNow.ToString("o"); // ISO 8601 format
                    var nonce = Guid.NewGuid().ToString();
                    var hmac = GenerateHmac(content, sharedKey, utcDate, nonce);

                    // Add headers for HMAC signing
                    request.AddHeader("X-UTC-Date", utcDate);
                    request.AddHeader("X-Nonce", nonce);
                    request.AddHeader("X-HMAC", hmac);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddParameter("application/json", content, ParameterType.RequestBody);
                    // Execute the request
                    var response = ssaApi.Execute(request);
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        _log.Debug($"Rotate error callstack: {Environment.StackTrace}");
                        // A status of 0 means RestSharp got no HTTP response at all; that case and
                        // 5xx codes return null instead of throwing.
                        if (response.StatusCode == 0 || ((int)response.StatusCode >= 500 && (int)response.StatusCode < 600))
                        {
                            if (response.ErrorException != null)
                            {
                                var excStr = $"Exception: {response.ErrorException.GetType().Name}: {response.ErrorException.Message}";
                                if (response.ErrorException.InnerException != null)
                                {
                                    excStr += $" ==> Inner: { response.ErrorException.InnerException.GetType().Name}: {response.ErrorException.InnerException.Message}";
                                }
                                _log.Error($"Error Response from SSA/RotateKeys, StatusCode: {response.StatusCode}, Exception: {excStr}. Sent KeyId {currentToken.KeyId}");
                            }
                            return null;
                        }

                        _log.Error($"Error Response from SSA/RotateKeys, StatusCode: {response.StatusCode}, Content: {response.Content}. Sent KeyId {currentToken.KeyId}");
                        if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                        {
                            throw new BadRequestException("Bad Request returned from SSA/RotateKeys.");
                        }
                        throw new Exception($"Error: {response.StatusCode} RotateKeys Token: {currentToken} Content: {response.Content}");
                    }

                    // Token response successful, process data
                    var tokenResponse = JsonSerializer.Deserialize<Token>(response.Content);
                    // Type and id are copied from the current token so the returned token keeps
                    // them alongside the new key values.
                    tokenResponse.TokenType = currentToken.TokenType;
                    tokenResponse.AutodeskOxygenId = currentToken.AutodeskOxygenId;

                    if (tokenDataAccess != null)
                    {
                        // A save failure becomes an exception, so a caller never gets rotated keys
                        // that weren't stored.
                        if (!saveSSAKeys(tokenResponse))
                        {
                            throw new Exception($"Error saving rotated SSA keys for token {_tokenId} to the database.");
                        }
                    }

                    return tokenResponse;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                _log.Error($"Unable to Rotate SSA Keys:  {e.Message}");
                throw;
            }
        }
        // Try to regenerate our access token
        public IToken GenerateToken(IToken currentToken, string brisanixOAuth, ITokenDataAccess tokenDataAccess)
        {
            // Outcomes: a new saved token on 200, the unchanged currentToken on a transport error
            // or 5xx, BadRequestException on 400, and a general exception on other codes.
            // RefreshAuthToken relies on each of these.
            try
            {
                // Test hook that is active only while a debugger is attached.
                if (IsRefreshTest(brisanixOAuth))
                {
                    return RefreshTest(brisanixOAuth);
                }

                // Create REST client used to refresh the token
                var oauthRestClient = new RestClient(brisanixOAuth);
                // Taken before the request is sent, so the expiry is counted from the send time.
                // Example: sent at 12:00:00 with ExpiresIn 3600 gives 13:00:00 even if the reply
                // arrives later.
                DateTime myDateTime_UTC = DateTime.UtcNow;

                // Create a request to retrieve the refresh token
                var request = new RestRequest();

                IRestResponse response;
                Token tokenResponse;
                if (currentToken.IsSSA)
                {
                    var sharedKey = _settings.unEncrypt(_settings.Get("SSASharedKey", ""));
                    if (string.IsNullOrEmpty(sharedKey))
                    {
                        throw new Exception("Error retrieving SSASharedKey from the database.");
                    }

                    var ssaDetails = new SSADetails()
                    {
                        AutodeskOxygenId = currentToken.AutodeskOxygenId,
                        KeyId = currentToken.KeyId,
                    };

                    // The private key is added only when present; otherwise the serialised body
                    // carries it as null.
                    if (currentToken.PrivateKey != null)
                    {
                       ssaDetails.PrivateKey = currentToken.PrivateKey;
                    }

                    var content = JsonSerializer.Serialize(ssaDetails);
                    request.Resource = $"/API/SSA/GetToken";                    
                    request.Method = Method.POST;
                    // Generate HMAC parameters
                    string utcDate = DateTime.UtcNow.ToString("o"); // ISO 8601 format
                    var nonce = Guid.NewGuid().ToString();
                    var hmac = GenerateHmac(content, sharedKey, utcDate, nonce);

                    // Add headers for HMAC signing
                    request.AddHeader("X-UTC-Date", utcDate);
                    request.AddHeader("X-Nonce", nonce);
                    request.AddHeader("X-HMAC", hmac);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddParameter("application/json", content, ParameterType.RequestBody);
                    

                }
                else
                {
                    // The URL segment is filled with a fixed literal, and the refresh token
                    // travels in a header, not in the body.
                    request.Resource = "/{TokenId}/RefreshToken";
                    request.Method = Method.GET;
                    request.AddUrlSegment("TokenId", "A360", true);
                    request.AddHeader("refreshToken", currentToken.RefreshToken);
                }

                response = oauthRestClient.Execute(request);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    _log.Debug($"Refreshed error callstack: {Environment.StackTrace}");
                    // Returning currentToken here, without throwing, keeps the retry helper from
                    // retrying; RefreshAuthToken then sees an unchanged expiry and reports
                    // failure.
                    if (response.StatusCode == 0 || ((int)response.StatusCode >= 500 && (int)response.StatusCode < 600))
                    {
                        if (response.ErrorException != null)
                        {
                            var excStr = $"Exception: {response.ErrorException.GetType().Name}: {response.ErrorException.Message}";
                            if (response.ErrorException.InnerException != null)
                            {
                                excStr += $" ==> Inner: { response.ErrorException.InnerException.GetType().Name}: {response.ErrorException.InnerException.Message}";
                            }
                            if (currentToken.IsSSA)
                            {
                                _log.Error($"Error Response from RefreshToken, StatusCode: {response.StatusCode}, , Exception: {excStr}. KeyId {currentToken.KeyId}");
                            }
                            else
                            {
                                _log.Error($"Error Response from RefreshToken, StatusCode: {response.StatusCode}, Exception: {excStr}. Sent tokenId A360 and Token {currentToken.PrintableRefreshToken}");
                            }
                        }
                        return currentToken;
                    }

                    // The log line shows KeyId for signed tokens and PrintableRefreshToken for the
                    // rest.
                    if (currentToken.IsSSA)
                    {
                        _log.Error($"Error Response from RefreshToken, StatusCode: {response.StatusCode}, Content: {response.Content}. KeyId {currentToken.KeyId}");
                    }
                    else
                    {
                        _log.Error($"Error Response from RefreshToken, StatusCode: {response.StatusCode}, Content: {response.Content}. Sent tokenId A360 and Token {currentToken.PrintableRefreshToken}");
                    }
                    
                    // Only 400 is turned into BadRequestException, which RefreshAuthToken treats
                    // as final; other codes become a general exception that counts one failure.
                    if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        throw new BadRequestException("Bad Request returned from Forge Refresh OAuth Api.");
                    }
                    throw new Exception($"Error: {response.StatusCode} Refresh Token: {currentToken} Content: {response.Content}");
                }

                // Token response successful, process data
                tokenResponse = JsonSerializer.Deserialize<Token>(response.Content);
                // ExpiresIn is in seconds and is added to the time captured before the request.
                tokenResponse.ExpireDate = myDateTime_UTC.AddSeconds(tokenResponse.ExpiresIn);

                if (tokenDataAccess != null)
                {
                    _log.Debug($"Saving refreshed auth token: {_tokenId.ToString()}");
                    // The token is returned whatever SaveAuthToken reports; a failed save shows up
                    // as the row being flagged invalid for refresh-token types.
                    tokenDataAccess.SaveAuthToken(tokenResponse);
                    _oAuthNotify?.ResetEmail();
                }

                return tokenResponse;
            }
            catch (Exception e)
            {
                _log.Error($"Unable to Refresh the token:  {e.Message}");
                throw;
            }
        }

        /// <summary>
        /// Names that IsRefreshTest and RefreshTest parse from the OAuth address while debugging.
        /// </summary>
        private enum TestRefreshTypes
        {
            TESTBADTOKEN,
        }

        /// <summary>
        /// Outside a debugger this gives an empty Token. An unparsable address gives null.
        /// TESTBADTOKEN throws BadRequestException to exercise the final-failure path.
        /// Enum.TryParse also accepts numbers, so "0" means TESTBADTOKEN and "5" reaches the
        /// default branch.
        /// </summary>
        private IToken RefreshTest(string brisanixOAuth)
        {
            if (!Debugger.IsAttached)
            {
                return new Token();
            }
            TestRefreshTypes resultType = TestRefreshTypes.TESTBADTOKEN;
            bool goodParse = Enum.TryParse<TestRefreshTypes>(brisanixOAuth, out resultType);
            if (!goodParse)
            {
                return null;
            }

            switch (resultType)
            {
                case TestRefreshTypes.TESTBADTOKEN:
                    throw new BadRequestException("Bad Request returned from Forge Refresh OAuth Api.");
                default:
                    return new Token();
            }
        }

        private bool IsRefreshTest(string brisanixOAuth)
        {
            if (!Debugger.IsAttached)
            {
                return false;
            }
            TestRefreshTypes resultType = TestRefreshTypes.TESTBADTOKEN;
            // Addresses with this literal prefix are never treated as test names, whatever follows
            // it.
            if (brisanixOAuth.ToLower().StartsWith(@"http:\"))
            {
                return false;
            }
            return Enum.TryParse<TestRefreshTypes>(brisanixOAuth, out resultType);
        }


        #endregion

        #region Database Token Updated Functions
        /// <returns>True if token is valid, false if  not</returns>
        private bool getLatestAuthToken(Token tokenReturn, out Exception exceptionRetrievingToken)
        {
            bool returnBool = false;
            exceptionRetrievingToken = null;

            if (tokenReturn == null)
            {
                _log.Warn("Unable to set null input token from database values.");
                return false;
            }

            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    OauthToken ot = getOAuthToken(context, out var exp);
                    if (ot == null)
                    {
                        if (exp != null)
                        {
                            exceptionRetrievingToken = exp;
                            _log.Info($"Encountered exception when retrieving OAuth token", exp);
                        }
                        return false;
                    }

                    if (string.IsNullOrEmpty(ot.AuthToken))
                    {
                        _log.Info($"BIM360 Token: {_tokenId.ToString()} auth token is not valid.");
                        return false;
                    }

                    // Tokens of this type may have no refresh token because they are regenerated
                    // with a signed request.
                    if (string.IsNullOrEmpty(ot.RefreshToken) && ot.TokenType != "ADSKSSA")
                    {
                        _log.Info($"BIM360 Token: {_tokenId.ToString()} refresh token is not valid.");
                        return false;
                    }

                    // Value throws when Expires is null; the catch below turns that into a false
                    // return.
                    DateTime expires = ot.Expires.Value;

                    tokenReturn.AccessToken = ot.AuthToken;
                    tokenReturn.RefreshToken = ot.RefreshToken;
                    tokenReturn.ExpireDate = (DateTime)ot.Expires;
                    tokenReturn.Alias = ot.Alias;
                    tokenReturn.Invalid = ot.InvalidToken;
                    tokenReturn.AutodeskOxygenId = ot.AutodeskOxygenId;
                    tokenReturn.KeyId = ot.KeyId;
                    tokenReturn.PrivateKey = ot.PrivateKey;
                    tokenReturn.TokenType = ot.TokenType;
                    returnBool = true;
                }
                catch (Exception e)
                {
                    _log.Warn("GetLatestAuthToken(): Unable to get latest Oauth Token from database!", e);
                }
            }

            return returnBool;
        }

        /// <summary>
        /// Finds the identifier row by a case-insensitive name match, loads all of its tokens into
        /// memory, then picks the one whose Id is _tokenId. Returns null when the identifier is
        /// missing, the id is zero or below, or nothing matches; the exception is set only when a
        /// query throws.
        /// </summary>
        private OauthToken getOAuthToken(
              TaskDataClassesDataContext context
            , out Exception exception
        )
        {
            try
            {
                exception = null;
                OauthIdentifier oAuthIdent = context.OauthIdentifiers.Where(o => String.Compare(o.Name, "BIM360", true) == 0).FirstOrDefault();
                if (oAuthIdent == null)
                {
                    return null;
                }
                List<OauthToken> tokens = context.OauthTokens.Where(i => i.OauthIdentifierId == oAuthIdent.Id).ToList();
                _log.Debug($"Found {tokens.Count.ToString()} BIM360 oAuth Tokens in database");

                if (_tokenId <= 0)
                {
                    _log.Warn("No Token identifier found! " + PrintableInfo);
                    return null;
                }
                _log.Debug($"Looking for oAuth Tokens with id {_tokenId.ToString()}");

                return tokens.Where(i => i.Id == _tokenId).FirstOrDefault();
            }
            catch (Exception e)
            {
                exception = e;
                _log.Info($"Unable to get oAuthToken from database.  Details: {e.Message}");
            }
            return null;
        }

        /// <summary>
        /// Writes only AuthToken, RefreshToken and Expires; the invalid flag and key fields are
        /// left as they are. It returns false, never throws, for a missing row or a failed submit,
        /// each logged at its own level.
        /// </summary>
        private bool saveToken(Token t)
        {
            bool saved = false;

            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    OauthToken ot = getOAuthToken(context, out var exp);
                    if (ot == null)
                    {
                        if (exp != null)
                        {
                            _log.Info($"Encountered exception when saving token to database", exp);
                        }
                        return false;
                    }

                    _log.InfoFormat("Saving Token " + _tokenId.ToString() + " to database.  New Expiration date: {0:f}", t.ExpireDate);
                    ot.AuthToken = t.AccessToken;
                    ot.RefreshToken = t.RefreshToken;
                    ot.Expires = t.ExpireDate;

                    try
                    {
                        context.SubmitChanges();
                        saved = true;
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"SaveToken(): Error saving BIM360 Token: {_tokenId.ToString()} in the database. ", ex);
                    }
                }
                catch (Exception e)
                {
                    _log.Warn($"SaveToken(): Error saving BIM360 Token: {_tokenId.ToString()} in the database. ", e);
                }
            }

            return saved;
        }

        /// <summary>
        /// Same pattern as saveToken, but writes only KeyId and PrivateKey, the values
        /// RotateSsaKeys receives.
        /// </summary>
        private bool saveSSAKeys(Token t)
        {
            bool saved = false;

            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    OauthToken ot = getOAuthToken(context, out var exp);
                    if (ot == null)
                    {
                        if (exp != null)
                        {
                            _log.Info($"Encountered exception when saving token to database", exp);
                        }
                        return false;
                    }

                    _log.InfoFormat($"Saving Token {_tokenId} to database.  New KeyId: {t.KeyId}");
                    ot.KeyId = t.KeyId;
                    ot.PrivateKey =t.PrivateKey;
                    try
                    {
                        context.SubmitChanges();
                        saved = true;
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"SaveToken(): Error saving BIM360 Token: {_tokenId.ToString()} in the database. ", ex);
                    }
                }
                catch (Exception e)
                {
                    _log.Warn($"SaveToken(): Error saving BIM360 Token: {_tokenId.ToString()} in the database. ", e);
                }
            }

            return saved;
        }
        #endregion

        /// <summary>
        /// Holds the UTC time of the last failed refresh, which RefreshAuthToken compares with
        /// HoursToWaitToRetry.
        /// </summary>
        internal class RefreshTokenFailure
        {
            public DateTime FailedOnDate { get; set; }
        }
    }

    /// <summary>
    /// Request body for the signed calls; System.Text.Json with default options writes these
    /// property names as they are and includes null values.
    /// </summary>
    public class SSADetails
    {
        public string AutodeskOxygenId { get; set; }
        public string KeyId { get; set; }
        public string PrivateKey { get; set; }
    }
}
