using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A system, category or project setting by name.
    /// </summary>
    [Serializable]
    public class WebSystemSetting
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
