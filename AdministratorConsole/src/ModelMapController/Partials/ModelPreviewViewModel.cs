/*
 * Holds what a model preview shows: the Revit server model record, with contributors, a comment,
 * the file size and a path, all kept as display strings.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ModelMapController.Partials
{
    public class ModelPreviewViewModel
    {
        public RevitServerModel RevitServerModel { get; set; }
        public string TopContributors { get; set; }
        public string Comment { get; set; }
        public string FileSize { get; set; }
        public string Path { get; set; }
    }
}
