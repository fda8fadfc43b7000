/*
 * Two free-text fields, Data and Issue, that describe one upload validation warning.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems
{
    public class RoomTypeFFEItemUploadValidationWarning
    {
        public string Data { get; set; }
        public string Issue { get; set; }
    }
}
