/*
 * Carries a user group as its external id and name.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A user group.
    /// </summary>
    [Serializable]
    public class WebGroup
    {
        public string ExternalId { get; set; }
        public string Name { get; set; }
    }
}
