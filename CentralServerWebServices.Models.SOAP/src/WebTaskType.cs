using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A task type that a task processor's plug-in offers.
    /// </summary>
    [Serializable]
    public class WebTaskType
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Category { get; set; }
        public string ConfigHeader { get; set; }
        public string Extensions { get; set; }
        public string Platforms { get; set; }
        public string Scopes { get; set; }
    }
}
