/*
 * Plain result holder pairing a web trigger's identifier and type with an error message string.
 */
namespace AdministratorConsole.Core.Services
{
    public class CopyBetweenProjectsResponse
    {
        public string WebTriggerId { get; set; }
        public string WebTriggerType { get; set; }
        public string ErrorMessage { get; set; }
    }
}
