using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A named parameter of a task or post-task action.
    /// </summary>
    [Serializable]
    public class WebTaskParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
