/*
 * Carries a provider's OAuth token pair to clients, with who authenticated it, extra information
 * and its expiry. It can be built empty and filled by property setters, or filled at once through
 * the five-argument constructor.
 */
using System;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A stored OAuth token of a provider (BIM360, Microsoft, ...), as handed to clients.
    /// </summary>
    [Serializable]
    public class WebOAuthToken
    {
        /// <summary>
        /// The public parameterless constructor lets serializers create the object before they set
        /// its properties.
        /// </summary>
        public WebOAuthToken()
        {
        }

        /// <summary>
        /// Copies each argument into the property of the same meaning; nothing is checked, so null
        /// strings stay null.
        /// </summary>
        public WebOAuthToken(string authToken, string refreshToken, string authenticatedBy, string additionalInformation, DateTime expires)
        {
            AuthToken = authToken;
            RefreshToken = refreshToken;
            AuthenticatedBy = authenticatedBy;
            AdditionalInformation = additionalInformation;
            Expires = expires;
        }

        public string AuthToken { get; set; }
        public string RefreshToken { get; set; }
        public string AuthenticatedBy { get; set; }
        public string AdditionalInformation { get; set; }
        public DateTime Expires { get; set; }
    }
}
