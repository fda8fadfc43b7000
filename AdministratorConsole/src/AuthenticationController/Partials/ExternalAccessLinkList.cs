using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.AuthenticationController.Partials
{
    /// <summary>
    /// An external access key with the project its query names (null when the project is not found).
    /// </summary>
    public class ExternalAccessLinkList
    {
        public ExternalAccessLinkList(ExternalAccessKey externalAccessKey, Project project)
        {
            ExternalAccessKey = externalAccessKey;
            Project = project;
        }

        public ExternalAccessKey ExternalAccessKey { get; }
        public Project Project { get; }
    }
}
