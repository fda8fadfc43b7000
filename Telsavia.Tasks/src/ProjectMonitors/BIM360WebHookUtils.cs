/*
 * Chooses which BIM360 folders to watch for a project: the project's root folder if it has one,
 * otherwise every top folder except one named "plans" in any letter case, with a null top-folder
 * result treated as empty.
 */
using Dalrafen.SkyScraperApiProxy;
using System.Collections.Generic;

namespace Telsavia.Tasks.ProjectMonitors
{
    static class BIM360WebHookUtils
    {
        internal static IList<string> GetTargetFolders(BIM360Api bim360Api, SkyScraperApiProject projectToWatch)
        {
            var folderUrn = new List<string>();
            if (!string.IsNullOrEmpty(projectToWatch.RootFolder))
            {
                folderUrn.Add(projectToWatch.RootFolder);
            }
            // Top folders are queried only when no root folder was found, so a project with a root
            // folder makes no API call.
            if (folderUrn.Count == 0)
            {
                foreach (var fld in bim360Api.GetFolderUtil().GetTopFolders(projectToWatch) ?? new List<ForgeTopFolder>())
                {
                    if (fld.Name.ToLower() == "plans") { continue; }
                    folderUrn.Add(fld.Id);
                }
            }
            return folderUrn;
        }
    }
}
