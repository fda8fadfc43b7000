using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Contract for project models, looked up by project id, model id or guid. Get by project id
    /// alone returns a list, while the overloads that take a model id return a single model.
    /// </summary>
    public interface ISkyscraperProjectModelDataAccess
    {
        IList<SkyscraperProjectModel> Get(int projectId);
        SkyscraperProjectModel Get(int projectId, string modelId);
        SkyscraperProjectModel Get(string modelId);
        IList<SkyscraperProjectModel> GetAllById(string modelId);
        SkyscraperProjectModel GetByGuid(string modelGuid);
        SkyscraperProjectModel Insert(SkyscraperProjectModel skyscraperProjectModel);
        SkyscraperProjectModel Update(int projectId, string modelId, string modelName, long modelSize, int modelVersion, DateTime modelCreated, DateTime modelLastUpdated);
        bool ReplaceModel(string existing, string newModelId, string newGuid);
        int RemoveDeleted(int projectId, IList<string> modelIds);
        void RemoveDeleted(SkyscraperProjectModel skyscraperProjectModel);
        void Save();
        void Dispose();
    }
}
