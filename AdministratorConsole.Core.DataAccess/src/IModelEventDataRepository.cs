/*
 * Declares access to ModelEvent rows by model id, or by project and model path, plus an insert, a
 * project-wide delete and Save.
 */
using log4net;
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IModelEventDataRepository
    {
        IList<ModelEvent> GetByModelId(int modelId);
        /// <summary>
        /// Identifies the model by project id and path instead of the model id used above.
        /// </summary>
        IList<ModelEvent> GetModelEvents(int projectId, string modelPath);
        ModelEvent Insert(ModelEvent modelEvent);
        void DeleteByProject(int projectId);
        void Save();
    }
}
