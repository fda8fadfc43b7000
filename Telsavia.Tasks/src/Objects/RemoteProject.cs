/*
 * Plain settable record of a project's ids, name, number, type, office, creation date and flags; a
 * new instance starts active, with UseSecureRequests off and CentralServerName set to this
 * machine's name.
 */
using System;

namespace Telsavia.Tasks.Objects
{
    public class RemoteProject
    {
        public Int32 Id { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public DateTime DateCreated { get; set; }
        public string ProjectType { get; set; }
        public string CentralServerName { get; set; }
        public String Number { get; set; }
        public string Office { get; set; }
        public bool Active { get; set; }
        public bool UseSecureRequests { get; set; }

        public RemoteProject()
        {
            UseSecureRequests = false;
            Active = true;
            CentralServerName = Environment.MachineName;
        }
    }
}
