using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A project's task schedule as offered to clients.
    /// </summary>
    [Serializable]
    public class WebTaskSchedule
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool FileScoped { get; set; }
    }
}
