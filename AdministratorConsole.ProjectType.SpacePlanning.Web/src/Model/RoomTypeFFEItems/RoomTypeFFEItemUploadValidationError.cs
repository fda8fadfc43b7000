/*
 * Two free-text fields, Data and Issue, that describe one upload validation error.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems
{
    public class RoomTypeFFEItemUploadValidationError
    {
        public string Data { get; set; }
        public string Issue { get; set; }
    }
}
