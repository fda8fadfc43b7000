using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A project: its external id, name and project database.
    /// </summary>
    [Serializable]
    public class WebProject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProjectDatabase { get; set; }
    }
}
