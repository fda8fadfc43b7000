/*
 * Plain view holder of a web trigger's identifiers, tenant, trigger type, project, hub and folder
 * location, a project-specific flag, a general URL and a list of filter conditions.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Core.Services
{
    public class WebTriggerViewModel
    {
        public string ExternalId { get; set; }
        public string TenantType { get; set; }
        public string TenantId { get; set; }
        public string TriggerType { get; set; }
        public string ProjectId { get; set; }
        public string HubId { get; set; }
        public string FolderId { get; set; }
        public string FolderFullPath { get; set; }
        public bool IsProjectSpecific { get; set; }
        public string GeneralTriggerUrl { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can read or add filters without a null check unless
        /// a caller assigns null.
        /// </summary>
        public List<WebTriggerFilterViewModel> TriggerFilter { get; set; } = new List<WebTriggerFilterViewModel>();
    }
}
