using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// The action run after a task, with its parameters.
    /// </summary>
    [Serializable]
    public class WebTaskPostAction
    {
        public string TypeName { get; set; }
        public List<WebTaskParameter> Parameters { get; set; } = new List<WebTaskParameter>();
    }
}
