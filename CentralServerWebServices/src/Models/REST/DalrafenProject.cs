using AdministratorConsole.Core.Models.DB;

namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// A project as the REST API returns it and takes it back for an update; Id is the project's
    /// external id.
    /// </summary>
    public class DalrafenProject
    {
        public DalrafenProject()
        {
        }

        public DalrafenProject(Project project)
        {
            Id = project.ExternalId;
            Name = project.Name;
            Number = project.Number;
            Database = project.ProjectDatabase;
            ExternalProjectId = project.ExternalProjectId;
            ExternalRevitVersion = project.ExternalProjectRevitVersion;
            Active = project.Active;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Database { get; set; }
        public string ExternalProjectId { get; set; }
        public string ExternalRevitVersion { get; set; }
        public bool Active { get; set; }
    }
}
