/*
 * Keeps one BIM360 OAuth token row, chosen by token id under the identifier named "BIM360", in
 * step with the task database and refreshes it over HTTP. getAuthToken loads the row into Token.
 * RefreshAuthToken returns that token when unexpired; otherwise it applies a failure back-off and,
 * under a lock shared by all instances, calls GenerateToken with retries. GenerateToken GETs a
 * refresh URL from the configured address, builds a token from the JSON reply and saves it through
 * SaveAuthToken. SaveAuthToken and SetOAuthIdentifierValid update the row's InvalidToken flag,
 * raise or clear a system alert and drive OAuthNotification emails, while failure state lives per
 * instance.
 */
using Telsavia.Tasks.Alerts;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.HostApi;
using Dalrafen.OAuth;
using Dalrafen.SkyScraperApiProxy;
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class OAuthTokenDataAccess : ITokenDataAccess
    {
        #region Constants

        /// <summary>
        /// Static, so the refresh section in RefreshAuthToken runs for one instance at a time
        /// across all instances in the process, while the failure counters stay per instance.
        /// </summary>
        private static readonly object _lockGenerateToken = new object();

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Data Types

        /// <summary>
        /// Holds the UTC time of a failed refresh; while present, RefreshAuthToken waits
        /// HoursToWaitToRetry before trying again. It is cleared when an unexpired token is read or
        /// a token is saved.
        /// </summary>
        internal class RefreshTokenFailure
        {
            public DateTime FailedOnDate { get; set; }
        }

        /// <summary>
        /// Names accepted in place of the OAuth address when a debugger is attached, to simulate
        /// refresh outcomes through RefreshTest.
        /// </summary>
        private enum TestRefreshTypes
        {
            TESTBADTOKEN = 0
        }

        #endregion

        #region Member Variables

        private readonly string _connStr;

        private readonly Settings _settings;

        private RefreshTokenFailure _refreshTokenFailure;

        private OAuthNotification _oAuthNotify;

        private readonly string _brisanixOAuth;

        /// <summary>
        /// Id of the OauthToken row this instance works on; zero or below makes every database
        /// lookup return no row.
        /// </summary>
        private readonly int _tokenId = -1;

        private readonly bool _isPrimary;

        private readonly string _authenticatedBy;

        private readonly string _alias;

        #endregion

        #region Attributes

        public bool GenerateTokenThroughWeb { get { return false; } }

        /// <summary>
        /// Passed to RetryHelper as the retry count for a refresh; the wait between attempts is set
        /// separately in RefreshAuthToken.
        /// </summary>
        public int NumberOfRetries { get { return 3; } }

        public int WaitTimeInSeconds { get { return 3; } }

        public int TokenIdentifier { get => _tokenId; set => value = _tokenId; }

        public int TotalRefreshFailures { get; set; }

        /// <summary>
        /// Half an hour: a refresh that failed at 10:00 UTC is not retried until after 10:30.
        /// </summary>
        public double HoursToWaitToRetry { get { return 0.5D; } }

        /// <summary>
        /// A bad request sets TotalRefreshFailures to 3, which trips this at once; other failures
        /// trip it on the second one.
        /// </summary>
        public bool MaxRefreshFailures { get { return TotalRefreshFailures >= 2; } }

        public Token Token { get; private set; }

        public string AuthenticatedBy { get { return _authenticatedBy; } }

        public bool IsPrimary { get { return _isPrimary; } }

        public string PrintableInfo
        {
            get { return string.Format("({0})", PrintableInfoNoParams); }
        }

        /// <summary>
        /// Joins the set parts in a fixed order. Id 7, author "ops", primary and alias "main" give
        /// "7, ops (Primary), main", and PrintableInfo wraps that in parentheses.
        /// </summary>
        public string PrintableInfoNoParams
        {
            get 
            {
                string str = "";

                if (_tokenId > 0)
                {
                    if (!string.IsNullOrEmpty(str)) { str += ", "; }
                    str += _tokenId;
                }

                if (!string.IsNullOrEmpty(_authenticatedBy))
                {
                    if (!string.IsNullOrEmpty(str)) { str += ", "; }
                    str += _authenticatedBy;
                }

                if (_isPrimary)
                {
                    if (!string.IsNullOrEmpty(str)) { str += " "; }
                    str += "(Primary)";
                }

                if (!string.IsNullOrEmpty(_alias))
                {
                    if (!string.IsNullOrEmpty(str)) { str += ", "; }
                    str += _alias;
                }

                return str;
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connStr">Task database connection string.</param>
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

            // Reads the stored token once so Token is filled before first use; the notifier is
            // created afterwards.
            ITokenResult tRes = getAuthToken();
            _oAuthNotify = new OAuthNotification(connStr, _settings);

            if (_tokenId <= 0)
                _log.Warn("No Token identifier found! " + PrintableInfo);

            // Only a construction made at startup sends the invalid-token notice for a token
            // already flagged invalid in the database.
            if (tRes.Token != null && tRes.Token.Invalid && onStartup)
            {
                _oAuthNotify.Send(tRes.Token);
            }

            _log.Info("Refreshing oAuth address: " + _brisanixOAuth);
            _log.Info("Initialize Auth Token Data Access for " + PrintableInfo);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the latest token from the task database.
        /// </summary>
        /// <returns>Token result; unsuccessful when the token could not be read.</returns>
        private ITokenResult getAuthToken()
        {
            Token tNew = new Token();

            Exception exceptionRetrievingToken;
            // A read failure marks the identifier invalid only when no exception came from the row
            // lookup. That covers a missing row, a non-positive id, an empty token field, or a
            // throw after the lookup.
            if (!getLatestAuthToken(tNew, out exceptionRetrievingToken)) 
            {
                if (exceptionRetrievingToken == null)
                    SetOAuthIdentifierValid(false, true);
                return new TokenResult()
                {
                    Success = false,
                    Token = null
                };                
            }

            // An unexpired stored token ends any refresh back-off.
            if (this._refreshTokenFailure != null && !tNew.IsExpired()) {
                //reset refresh token failure count if we have a valid  oAuth token in the database
                _log.Debug("Reset token failure with valid oAuth token found in the database");
                this._refreshTokenFailure = null;
            }

            if (tNew != null)
            {
                Token = tNew;
                // The failure count restarts only for a token that is both unexpired and not
                // flagged invalid; this is what lifts the MaxRefreshFailures block.
                if(!tNew.IsExpired() && !tNew.Invalid)
                    TotalRefreshFailures = 0;
            }
                        

            return new TokenResult()
            {
                Success = true,
                Token = tNew
            };
        }

        public ITokenResult GetAuthToken()
        {
            return getAuthToken();
        }

        /// <summary>
        /// Interface Method:  Save auth token
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        ITokenResult ITokenDataAccess.SaveAuthToken(IToken t)
        {
            // Casts the interface argument to the concrete Token so the public overload below,
            // which sets Invalid on it, is used.
            Token tToken = (t as Token);
            return SaveAuthToken(tToken);
        }

        /// <summary>
        /// Save auth token
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public ITokenResult SaveAuthToken(Token t)
        {
            // A failed save marks the identifier invalid (alert plus notice) and flags the passed
            // token. A successful save marks it valid, clearing the alert and any back-off.
            if (!saveToken(t))
            {
                _log.Warn("Unable to refresh OAuth token!  Setting to invalid! Invalid Token: " + _tokenId);
                SetOAuthIdentifierValid(false, true);
                t.Invalid = true;
                return new TokenResult()
                {
                    Success = false,
                    Token = null
                };
            }

            SetOAuthIdentifierValid(true, true);
            this._refreshTokenFailure = null;
            t.Invalid = false;

            return new TokenResult()
            {
                Success = true,
                Token = t
            };
        }


        /// <summary>
        /// Refreshes the token if it is expired and saves it to the
        /// task database.
        /// </summary>
        /// <returns>New token.</returns>
        public ITokenResult RefreshAuthToken(IToken currentToken)
        {
            try
            {
                // Checked without the lock, so an unexpired token in the database is returned
                // without waiting on other refreshes.
                var tRes = GetAuthToken();
                if (tRes.Success && !tRes.Token.IsExpired)
                {
                    return tRes;
                }

                // Back-off: once MaxRefreshFailures holds, every call returns null until
                // getAuthToken lifts it. Otherwise a failure older than HoursToWaitToRetry is
                // cleared and retried, and a newer one returns null.
                if (_refreshTokenFailure != null)
                {
                    if (MaxRefreshFailures)
                    {
                        _log.ErrorFormat("Refresh token failed more times than allowed. Please Reauthorize Token {0} on the host.", PrintableInfo);
                        return null;
                    }

                    if ((DateTime.UtcNow - _refreshTokenFailure.FailedOnDate).TotalHours > HoursToWaitToRetry)
                    {
                        _log.Info("Reset Expired token failure status." + PrintableInfo);
                        _refreshTokenFailure = null;
                    }
                    else
                    {
                        _log.InfoFormat("Refresh token failed less than {0} hours ago. Waiting to try later... {1}", HoursToWaitToRetry, PrintableInfo);
                        return null;
                    }
                }

                // Re-reads the token inside the lock, so a token refreshed and saved by another
                // caller while this one waited is returned and no second refresh runs.
                lock (_lockGenerateToken)
                {
                    int maxRetries = NumberOfRetries;
                    // Three attempts, four seconds apart; WaitTimeInSeconds is not used here.
                    var waitTime = TimeSpan.FromSeconds(4);
                    IToken holdToken = null;
                    tRes = GetAuthToken();

                    try
                    {
                        if (tRes.Success && !tRes.Token.IsExpired)
                        {
                            return tRes;
                        }

                        _log.Info("Refreshing expired token " + PrintableInfo);
                        // If the exception is a bad request exception
                        // then throw without retry
                        RetryHelper.RetryOnException(maxRetries, waitTime, () =>
                        {
                            // Passing this makes GenerateToken save the new token through
                            // SaveAuthToken before it returns.
                            holdToken = GenerateToken(tRes.Token, _brisanixOAuth, this);
                        }, new List<Type> { typeof(BadRequestException) });
                    }

                    catch (BadRequestException bre)
                    {
                        _log.Error("Bad Request exception when refreshing token: " + bre.Message);

                        // A bad request records the failure and sets the count to maxRetries (3),
                        // above the threshold of 2. Later calls then stop at the
                        // MaxRefreshFailures check until a valid token is read again, and the
                        // identifier is also marked invalid.
                        _refreshTokenFailure = new RefreshTokenFailure()
                        {
                            FailedOnDate = DateTime.UtcNow                             
                        };
                        TotalRefreshFailures = maxRetries;
                        SetOAuthIdentifierValid(false, true);

                        return new TokenResult()
                        {
                            Success = false,
                            FailureType = TokenResult.eFailureType.BadRequestError,
                            Token = null
                        };
                    }

                    catch
                    {
                        // Any other failure records the time, counts one failure and rethrows to
                        // the outer catch. That catch returns null and, at two failures, marks the
                        // identifier invalid.
                        _refreshTokenFailure = new RefreshTokenFailure()
                        {
                            FailedOnDate = DateTime.UtcNow
                        };
                        TotalRefreshFailures++;
                        throw;
                    }

                    // Reached whenever GenerateToken returned without throwing, including when it
                    // handed back the old token after a 5xx or no response.
                    TotalRefreshFailures = 0;

                    // A changed ExpireDate shows a new token was issued. GenerateToken returns the
                    // current token unchanged on status 0 or 5xx, which lands in the failure
                    // branch.
                    if (holdToken != null && tRes.Token.ExpireDate != holdToken.ExpireDate)
                    {
                        _log.Info("Token refreshed successfully  " + PrintableInfo);

                        return new TokenResult()
                        {
                            Success = true,
                            Token = holdToken
                        };                    
                    }
                    else
                    {                        
                        return new TokenResult()
                        {
                            Success = false,
                            Token = null
                        };
                    }
                }             
            }
            catch (Exception)
            {
                if (MaxRefreshFailures)
                {
                    _log.Error("Max Refresh failures occured.  Do not try again! " + PrintableInfo);
                    SetOAuthIdentifierValid(false, true);
                }
                
                return null;
            }
        }

        /// <summary>
        /// Raises or clears the HostLostToken alert keyed "BIM360_&lt;id&gt;" on every call. It
        /// then writes InvalidToken and notifies only when the stored flag actually changes.
        /// </summary>
        internal void SetOAuthIdentifierValid(bool valid = false, bool sendMsg = true)
        {
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    _log.Debug("Setting BIM360 Token: " + _tokenId + " State to: " + (valid ? "valid" : "NOT valid"));
                    Exception oAuthException;
                    OauthToken authToken = getOAuthToken(context, out oAuthException);

                    if (authToken == null)
                    {
                        if(oAuthException != null)
                            _log.Warn("Encountered exception when setting Oauth token state to " + (valid ? "valid" : "NOT valid"), oAuthException);
                        return;
                    }

                    SystemAlerts alertService = new SystemAlerts(new HostApiSettings(_settings));
                    if (!valid)
                    {
                        //Inactive Bim360 token
                        alertService.Send(new SystemAlert()
                        {
                            CategoryId = SystemAlertConsts.AlertCategory.HostServer,
                            Context = string.Format("{0}_{1}", "BIM360", _tokenId),
                            CreatedBy = "Monitoring",
                            Message = "BIM360 Token is NOT valid for : " + PrintableInfo,
                            TypeId = SystemAlertConsts.AlertType.HostLostToken
                        });
                    }
                    else
                    {
                        //Token made valid
                        alertService.Clear(new SystemAlertCleared()
                        {
                            CategoryId = SystemAlertConsts.AlertCategory.HostServer,
                            Context = string.Format("{0}_{1}", "BIM360", _tokenId),
                            TypeId = SystemAlertConsts.AlertType.HostLostToken,
                            ClearedBy = "Monitoring"
                        });
                    }

                    // For example, valid=true with InvalidToken already false returns here after
                    // clearing the alert, with no write and no email reset.
                    if (authToken.InvalidToken == !valid)
                    {
                        _log.Debug("Token already set to status: " + (valid ? "valid" : "NOT valid"));
                        return;
                    }

                    // This token is built only for the notice; an entry without an alias uses
                    // AuthenticatedBy instead.
                    Token t = new Token(authToken.AuthToken, authToken.RefreshToken, authToken.Expires.Value)
                    {
                        Alias = authToken.Alias
                    };
                    if (string.IsNullOrEmpty(t.Alias))
                    {
                        //Old entry without alias
                        t.Alias = authToken.AuthenticatedBy;
                    }
                    
                    authToken.InvalidToken = !valid;
                                        
                    context.SubmitChanges();

                    // Becoming valid resets the notification email state; becoming invalid sends a
                    // notice when sendMsg is set.
                    if (valid)
                        _oAuthNotify.ResetEmail();
                    else if (sendMsg)
                        _oAuthNotify.Send(t);
                }
                catch (Exception e)
                {
                    // Failures, including a null Expires on the row, are logged at debug level and
                    // not rethrown.
                    _log.Debug("SetOAuthIdentifierInvalid(): Unable to set OAuth Identifier Invalid Token: " + _tokenId, e);
                }
            }
           
        }

        /// <summary>
        /// Generates the authentication token via a RestSharp request to the
        /// Forge endpoint instead of having a user manually enter it.           
        /// </summary>        
        public IToken GenerateToken(IToken currentToken, string brisanixOAuth, ITokenDataAccess tokenDataAccess)
        {
            try
            {
                // Test hook that only fires under an attached debugger, with a TestRefreshTypes
                // name given as the address.
                if (IsRefreshTest(brisanixOAuth))
                {
                    return RefreshTest(brisanixOAuth);
                }

                var client = new RestClient(brisanixOAuth);
                // Expiry is counted from before the request is sent, so the stored expiry is no
                // later than the server's.
                DateTime now = DateTime.UtcNow;
                // Issues a GET to <brisanixOAuth>/A360/RefreshToken/<refresh token>.
                var request = new RestRequest("/{TokenId}/RefreshToken/{token}", Method.GET);
                request.AddUrlSegment("TokenId", "A360");
                request.AddUrlSegment("token", currentToken.RefreshToken);
                
                var response = client.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _log.Debug("Refreshed error callstack: " + System.Environment.StackTrace);
                    // Status 0 (no response) or 5xx returns the current token without throwing, so
                    // RefreshAuthToken sees an unchanged expiry. Details are logged only when
                    // RestSharp captured an exception.
                    if (response.StatusCode == 0 || ((int)response.StatusCode >= 500 && (int)response.StatusCode < 600))
                    {
                        if (response.ErrorException != null)
                        {
                            // Try to capture internal messages
                            var additional = "Exception: " + response.ErrorException.GetType().Name + ": " + response.ErrorException.Message;
                            if (response.ErrorException.InnerException != null)
                            {
                                additional += " ==> Inner: " + response.ErrorException.InnerException.GetType().Name + ": " + response.ErrorException.InnerException.Message;
                            }
                            _log.Error($"Error Response from RefreshToken, StatusCode: {response.StatusCode}, Exception: {additional}. Sent tokenId A360 and Token {currentToken.PrintableRefreshToken}...");
                        }
                        return currentToken;
                    }

                    _log.Error($"Error Response from RefreshToken, StatusCode: {response.StatusCode}, Content: {response.Content}. Sent tokenId A360 and Token {currentToken.PrintableRefreshToken}...");

                    // Send the special exception for bad request
                    if (response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        // 400 becomes BadRequestException, the type RefreshAuthToken treats as
                        // final; any other non-OK status, such as 401, becomes a general Exception
                        // below.
                        throw new BadRequestException("Bad Request returned from Forge Refresh OAuth Api.");
                    }

                    throw new Exception("Error: " + response.StatusCode + " Refresh Token: " + currentToken + " Content: " + response.Content);
                }

                // The body is read as a flat string map; expires_in "3600" with now at 12:00 UTC
                // gives an expiry of 13:00. A missing key throws, and the exception is rethrown
                // below.
                var dics = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content);

                int exp_secs = int.Parse(dics["expires_in"]);
                var newTokenItem = new Token(dics["access_token"].ToString(), dics["refresh_token"].ToString(), now.AddSeconds(exp_secs));
                // SaveAuthToken marks the identifier valid or invalid according to the save
                // outcome; the new token is returned either way.
                if (tokenDataAccess != null)
                {
                    _log.Debug("Saving refreshed auth token: " + _tokenId);
                    tokenDataAccess.SaveAuthToken(newTokenItem);
                    _oAuthNotify.ResetEmail();
                }

                return newTokenItem;
            }
            catch (Exception e)
            {
                // Logs and rethrows so the catch blocks in RefreshAuthToken record the failure.
                _log.Error("Unable to Refresh the token:  " + e.Message);
                throw;
            }
        }

        private IToken RefreshTest(string brisanixOAuth)
        {
            // Without a debugger a blank token comes back. An unknown name gives null, and
            // TESTBADTOKEN throws BadRequestException to exercise the bad-request path.
            if (!Debugger.IsAttached)
                return new Token();

            TestRefreshTypes testType;

            if (!Enum.TryParse(brisanixOAuth, out testType))
            {
                return null;
            }

            switch (testType)
            {
                case TestRefreshTypes.TESTBADTOKEN:
                    throw new BadRequestException("Bad Request returned from Forge Refresh OAuth Api.");

            }

            return new Token();
        }

        private bool IsRefreshTest(string brisanixOAuth)
        {
            if (!Debugger.IsAttached)
                return false;

            TestRefreshTypes testType;

            // Enum.TryParse also accepts numeric text, so "0" selects TESTBADTOKEN just as its
            // name does.
            return !brisanixOAuth.ToLower().StartsWith("http:\\") && Enum.TryParse(brisanixOAuth, out testType);
        }

        /// <summary>
        /// Get the latest entry from the Oauth_Token table in the 
        /// database.
        /// </summary>
        /// <returns></returns>
        private bool getLatestAuthToken(Token tokenReturn, out Exception exceptionRetrievingToken)
        {
            // Fills the caller's token in place. Returns false for a null token, a missing row, an
            // empty auth or refresh token, or any exception; exceptionRetrievingToken is set only
            // for an exception inside getOAuthToken.
            bool ret = false;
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
                    Exception oAuthException;
                    OauthToken authToken = getOAuthToken(context, out oAuthException);
                    if (authToken == null)
                    {
                        if (oAuthException != null)
                        {
                            exceptionRetrievingToken = oAuthException;
                            _log.Info("Encountered exception when retrieving OAuth token", oAuthException);
                        }
                        return false;
                    }

                    if (string.IsNullOrEmpty(authToken.AuthToken))
                    {
                        _log.Info("BIM360 Token: " + _tokenId + " auth token is not valid.");
                        return false;
                    }

                    if (string.IsNullOrEmpty(authToken.RefreshToken))
                    {
                        _log.Info("BIM360 Token: " + _tokenId + " refresh token is not valid.");
                        return false;
                    }

                    var expireDate = authToken.Expires.Value;                    

                    // A row with null Expires throws here, and the catch below returns false
                    // without setting exceptionRetrievingToken.
                    tokenReturn.Set(authToken.AuthToken, authToken.RefreshToken, authToken.Expires.Value, authToken.Alias);
                    tokenReturn.Invalid = authToken.InvalidToken;

                    ret = true;
                }
                catch (Exception e)
                {
                    _log.Warn("GetLatestAuthToken(): Unable to get latest Oauth Token from database!", e);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the row whose Id equals _tokenId among the tokens of the identifier named
        /// "BIM360", compared ignoring case. Null with no exception means no identifier, a
        /// non-positive id or no such row; exception is set only when a query throws.
        /// </summary>
        private OauthToken getOAuthToken(TaskDataClassesDataContext context, out Exception exception)
        {
            try
            {
                exception = null;
                OauthIdentifier oAuthIdent = context.OauthIdentifiers.Where(o => string.Compare(o.Name, "BIM360", true) == 0)
                    .FirstOrDefault();

                if (oAuthIdent == null)
                {
                    return null;
                }

                // All tokens of the identifier are loaded and then filtered in memory by id.
                var tokenList = context.OauthTokens.Where(i => i.OauthIdentifierId == oAuthIdent.Id).ToList();
                _log.Debug("Found " + tokenList.Count + " BIM360 oAuth Tokens in database");

                if (_tokenId <= 0)
                {
                    _log.Warn("No Token identifier found! " + PrintableInfo);        
                    return null;
                }

                _log.Debug("Looking for oAuth Tokens with id " + _tokenId);
                return tokenList.Where(i => i.Id == _tokenId).FirstOrDefault();        
            }
            catch (Exception e)
            {
                exception = e;
                _log.Info("Unable to get oAuthToken from database.  Details: " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Save token to the task database.
        /// </summary>
        private bool saveToken(Token t)
        {
            // Writes only the access token, refresh token and expiry, leaving the InvalidToken
            // flag to SetOAuthIdentifierValid. Returns false when the row is missing or anything
            // throws.
            bool ret = false;
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    Exception exception;
                    OauthToken authToken = getOAuthToken(context, out exception);
                    if (authToken == null)
                    {
                        if(exception != null)
                            _log.Info("Encountered exception when saving token to database", exception);
                        return false;
                    }

                    _log.InfoFormat("Saving Token " + _tokenId + " to database.  New Expiration date: {0:f}", t.ExpireDate);

                    authToken.AuthToken = t.AccessToken;
                    authToken.RefreshToken = t.RefreshToken;
                    authToken.Expires = t.ExpireDate;
                    try
                    {
                        context.SubmitChanges();
                        ret = true;
                    }
                    catch (Exception e)
                    {
                        _log.Error("SaveToken(): Error saving BIM360 Token: " + _tokenId + " in the database. ", e);
                    }
                }
                catch (Exception e)
                {
                    _log.Warn("SaveToken(): Error saving BIM360 Token: " + _tokenId + " in the database. ", e);
                }
            }

            return ret;
        }
        #endregion Methods
    }
}
