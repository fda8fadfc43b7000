using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// One log entry of a task.
    /// </summary>
    [Serializable]
    public class WebTaskEventLog
    {
        public DateTime Date { get; set; }
        public string Message { get; set; }
    }
}
