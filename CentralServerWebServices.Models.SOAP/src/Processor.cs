using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A task processor: the server it runs on and its name.
    /// </summary>
    [Serializable]
    public class Processor
    {
        public string Server { get; set; }
        public string Name { get; set; }
    }
}
