/*
 * Wraps the stored BIM360 project record as a settable object; the stored SkyscraperId becomes
 * BIM360Id, and IsAssignedToProject is not copied from the record, so it stays false until a
 * caller sets it.
 */
namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>
    /// A BIM360 project the server knows of, and whether a Dalrafen project is linked to it.
    /// </summary>
    public class SkyscraperProject
    {
        public SkyscraperProject()
        {
        }

        /// <summary>
        /// A null record throws at its first read; every other field is copied one for one.
        /// </summary>
        public SkyscraperProject(AdministratorConsole.Core.Models.DB.SkyscraperProject project)
        {
            Id = project.Id;
            BIM360Id = project.SkyscraperId;
            Name = project.Name;
            HostName = project.HostName;
            HubId = project.HubId;
            HubType = project.HubType;
            HubRegion = project.HubRegion;
            ProjectType = project.ProjectType;
        }

        public int Id { get; set; }
        public string BIM360Id { get; set; }
        public string Name { get; set; }
        public string HostName { get; set; }
        public string HubId { get; set; }
        public string HubType { get; set; }
        public string HubRegion { get; set; }
        public string ProjectType { get; set; }
        public bool IsAssignedToProject { get; set; }
    }
}
