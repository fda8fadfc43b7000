/*
 * One distinct add-in entry with a generated id and an installation tally that starts at zero.
 */
using System;

namespace AdministratorConsole.Models.CADManagementController.Partials
{
    public class AddinDetail
    {
        public AddinDetail(string company, string name, string version)
        {
            // A new random GUID string per instance, so ids differ even between equal add-ins.
            Id = Guid.NewGuid().ToString();
            Company = company;
            Name = name;
            Version = version;
            Count = 0;
        }
            
        public string Id { get; set; }

        public string Company { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public int Count { get; set; }
    }
}
