/*
 * Plain data holder of four settable strings naming a hub, a project, and a web trigger's
 * identifier and type.
 */
namespace AdministratorConsole.Core.Services
{
    public class CopyBetweenProjectsModel
    {
        public string HubId { get; set; }
        public string ProjectId { get; set; }
        public string WebTriggerId { get; set; }
        public string WebTriggerType { get; set; }
    }
}
