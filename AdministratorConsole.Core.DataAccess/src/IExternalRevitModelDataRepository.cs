/*
 * Declares access to ExternalRevitModel rows. They are found by project, by path or by model id,
 * and each has an external id and a URN.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IExternalRevitModelDataRepository
    {
        IList<ExternalRevitModel> GetAllExternalRevitModels(int projectId);
        IList<ExternalRevitModel> GetAllExternalRevitModels();
        IList<ExternalRevitModel> GetAllExternalRevitModelsByPath(string path);
        /// <summary>
        /// Returns RevitFile items rather than ExternalRevitModel items.
        /// </summary>
        IList<RevitFile> GetAllExternalRevitFiles( int projectId );
        ExternalRevitModel GetExternalRevitModel(string modelId);
        /// <summary>
        /// Takes the project id as a string together with a path.
        /// </summary>
        ExternalRevitModel GetExternalRevitModelByPath(string projectId, string path);
        /// <summary>
        /// Insert, the updates, the deletes and Save all return bool.
        /// </summary>
        bool Insert(ExternalRevitModel externalRevitModel);
        bool Update(string externalId, string path);
        /// <summary>
        /// UpdateURN keys the row by project id and path, not by the external id that Update uses.
        /// </summary>
        bool UpdateURN(string projectId, string path, string URN);
        bool Delete(string externalId);
        bool DeleteByProject(int projectId);
        bool Save();
    }
}
