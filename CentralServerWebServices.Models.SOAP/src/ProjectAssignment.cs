using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A user's role on one project.
    /// </summary>
    [Serializable]
    public class ProjectAssignment
    {
        public string ProjectId { get; set; }
        public string UserId { get; set; }
        public ProjectUserRole ProjectRole { get; set; }
    }
}
