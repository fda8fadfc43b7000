/*
 * Pairs each external access key with the project its stored query parameters point to, so a view
 * can list keys under their projects. The constructor starts with an empty key list and OData
 * authentication required. Projects has no default and must be set before ExternalAccessKeyLists
 * is read.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.AuthenticationController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.AuthenticationController
{
    public class ExternalAccessLinksViewModel
    {
        public ExternalAccessLinksViewModel()
        {
            ExternalAccessKeys = new List<ExternalAccessKey>();
            ODataRequiresAuthentication = true;
        }

        public LicenseType LicenseType { get; set; }
        public bool ODataRequiresAuthentication { get; set; }
        public IList<ExternalAccessKey> ExternalAccessKeys { get; set; }
        public IList<Project> Projects { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public List<ExternalAccessLinkList> ExternalAccessKeyLists
        {
            get
            {
                var lists = new List<ExternalAccessLinkList>();

                foreach (var exAKey in ExternalAccessKeys)
                {
                    Project project = null;
                    // QueryParams must hold a JSON object; Parse throws on malformed text, which
                    // fails the whole getter.
                    var queryDetails = Newtonsoft.Json.Linq.JObject.Parse(exAKey.QueryParams);


                    // A ProjectId entry is tried first, and a Project entry is only used when
                    // ProjectId is absent or matches nothing. Both match on ExternalId, ignoring
                    // case.
                    if (queryDetails["ProjectId"] != null)
                    { 
                        project = Projects.FirstOrDefault(p => p.ExternalId.Equals(queryDetails["ProjectId"].ToString(),System.StringComparison.OrdinalIgnoreCase));
                    }
                    if (project == null && queryDetails["Project"] != null)
                    { 
                        project = Projects.FirstOrDefault(p => p.ExternalId.Equals(queryDetails["Project"].ToString(),System.StringComparison.OrdinalIgnoreCase));
                    }
                    // A key whose project cannot be found is still listed, with a null project.
                    lists.Add( new ExternalAccessLinkList(exAKey, project));
                }
                return lists;
            }
        }

    }
}
