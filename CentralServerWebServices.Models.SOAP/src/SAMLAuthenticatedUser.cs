using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// The user a SAML sign-in authenticated, with a security token for it.
    /// </summary>
    [Serializable]
    public class SAMLAuthenticatedUser
    {
        public string UserId { get; set; }
        public string AuthenticationToken { get; set; }
    }
}
