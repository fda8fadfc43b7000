using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// What a client learns about the server it is connected to.
    /// </summary>
    [Serializable]
    public class CentralServerManifest
    {
        public string LicenseType { get; set; }
        public string DalrafenVersion { get; set; }
        public string ServerName { get; set; }
        public string AuthorizationCode { get; set; }
    }
}
