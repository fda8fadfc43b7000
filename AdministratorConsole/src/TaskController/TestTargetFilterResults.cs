/*
 * Holds the Revit server models and external models that a target filter test included or
 * excluded, and can total all four lists.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using Task = AdministratorConsole.Core.Models.DB.Task;

namespace AdministratorConsole.Models.TaskController
{
    public class TestTargetFilterResults
    {
        public IList<RevitServerModel> IncludedRevitServerModels { get; set; }
        public IList<ExternalRevitModel> IncludedExternalRevitModels { get; set; }
        public IList<RevitServerModel> ExcludedRevitServerModels { get; set; }
        public IList<ExternalRevitModel> ExcludedExternalRevitModels { get; set; }

        /// <summary>
        /// Throws if any of the four lists is null, since none of them gets a default value here.
        /// </summary>
        public int GetAllServerModelCount()
        {
            return IncludedRevitServerModels.Count + IncludedExternalRevitModels.Count + ExcludedRevitServerModels.Count
                + ExcludedExternalRevitModels.Count;
        }
    }
}
