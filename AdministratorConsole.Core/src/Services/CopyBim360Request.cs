/*
 * Plain request holder of three strings: hub, project and a full folder path.
 */
namespace AdministratorConsole.Core.Services
{
    public class CopyBim360Request
    {
        public string HubId { get; set; }

        public string ProjectId { get; set; }

        public string FolderFullPath { get; set; }
    }
}
