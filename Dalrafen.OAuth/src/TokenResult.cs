namespace Dalrafen.OAuth
{
    /// <summary>
    /// Implementation of the TokenResult interface
    /// </summary>
    public class TokenResult : ITokenResult
    {
        /// <summary>
        /// Error type constants.
        /// </summary>
        public enum eFailureType
        {
            TokenFailureUnknown = -1,
            TokenFailureNone = 0,
            TokenRefreshMaxTimes = 1,
            TokenRefreshBadRequest = 2,
            BasicRefresh = 3,
            NetworkError = 4,
            // Names the callers use for the same failures (015 reads them, 018 sets them).
            RetryLimitExceeded = TokenRefreshMaxTimes,
            BadRequest = TokenRefreshBadRequest,
            BadRequestError = TokenRefreshBadRequest,
            ResfreshTokenExpired = TokenRefreshBadRequest
        }

        /// <summary>
        /// Set default error value
        /// </summary>
        public TokenResult()
        {
            // The default is Unknown rather than None (0, the enum's default value), so a result
            // whose failure type is never set does not read as having no failure.
            FailureType = eFailureType.TokenFailureUnknown;
        }

        /// <summary>
        /// PUBLIC: Failure type
        /// </summary>
        public eFailureType FailureType { get; set; }

        /// <summary>
        /// PUBLIC: Whether or not the refresh was a success.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// PUBLIC: the object that was returned
        /// </summary>
        public IToken Token { get; set; }

        /// <summary>
        /// PUBLIC: Whether or not the token is valid
        /// </summary>
        public bool IsValid()
        {
            // Requires a non-null Token with a non-empty access token, regardless of Success. A
            // successful result with no token is therefore not valid.
            return Token != null && Token.IsValid;
        }
    }
}
