using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// One model metric and the firm's guidance for it.
    /// </summary>
    [Serializable]
    public class WebMetric
    {
        public string Name { get; set; }
        public float Value { get; set; }
        public string Guidance { get; set; }
    }
}
