using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A token pair for the REST API.
    /// </summary>
    [Serializable]
    public class WebRESTToken
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime Expires { get; set; }
    }
}
