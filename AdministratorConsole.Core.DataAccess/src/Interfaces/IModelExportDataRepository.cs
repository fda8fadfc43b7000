/*
 * Defines data access for model exports, with lookups by id or Guid and by one or several project
 * ids.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess.Interfaces
{
    public interface IModelExportDataRepository
    {
        ModelExport Insert(ModelExport modelExport);
        ModelExport Update(ModelExport modelExport);
        ModelExport GetById(int id);
        /// <summary>
        /// Looks up by a Guid, unlike GetById, which takes an int.
        /// </summary>
        ModelExport GetByDalrafenModelId(Guid dalrafenModelId);
        List<ModelExport> GetModelExportsByProjectId(int projectId);
        /// <summary>
        /// The batch form of the single-project lookup above.
        /// </summary>
        List<ModelExport> GetModelExportsByProjectIds(List<int> projectIds);
        /// <summary>
        /// Delete returns a bool, and Save is a separate member.
        /// </summary>
        bool Delete(int id);

        void Save();
    }
}
