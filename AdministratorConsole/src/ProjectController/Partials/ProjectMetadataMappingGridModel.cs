/*
 * Groups metadata mapping rows for one project and destination; Mappings starts empty, so a grid
 * can render with no rows.
 */
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class ProjectMetadataMappingGridModel
    {
        public int ProjectId { get; set; }
        public string Destination { get; set; }
        public List<ProjectMetadataMappingItemModel> Mappings { get; set; } = new List<ProjectMetadataMappingItemModel>();
    }
}
