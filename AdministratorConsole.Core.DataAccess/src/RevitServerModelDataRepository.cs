using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for the Revit server models of the Admin database; model names come from the
    /// RevitModels table of the project's own database.
    /// </summary>
    public class RevitServerModelDataRepository : IRevitServerModelDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        private string _projectConnectionString;

        public RevitServerModelDataRepository(string databaseConnectionString, string projectConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            _projectConnectionString = projectConnectionString;
        }

        public RevitServerModelDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Finds the model whose Dalrafen model id is the given guid; null when the text is no guid.
        /// </summary>
        public RevitServerModel LookupRevitServerModelByGuid(string modelId)
        {
            Guid guid;
            if (!Guid.TryParse(modelId, out guid)) { return null; }
            try
            {
                return _dbContext.RevitServerModels.FirstOrDefault(m => m.DalrafenModelId == guid);
            }
            catch (Exception exc)
            {
                _Log.Error("LookupRevitServerModelByGuid(" + modelId + "): Error retrieving model", exc);
                return null;
            }
        }

        /// <summary>
        /// Finds the model by its path, e.g. "RSN://server/Projects/P1/Model.rvt", ignoring case and
        /// outer spaces.
        /// </summary>
        public RevitServerModel LookupRevitServerModelByPath(string modelPath)
        {
            if (modelPath == null) { return null; }
            try
            {
                return _dbContext.RevitServerModels.FirstOrDefault(m => m.Path.Trim().ToLower() == modelPath.Trim().ToLower());
            }
            catch (Exception exc)
            {
                _Log.Error("LookupRevitServerModelByPath(" + modelPath + "): Error retrieving model", exc);
                return null;
            }
        }

        public RevitServerModel GetByExternalIdAndProjectId(string externalId, int projectId)
        {
            try
            {
                return _dbContext.RevitServerModels.FirstOrDefault(m => m.ExternalId == externalId && m.ProjectId == projectId);
            }
            catch (Exception exc)
            {
                _Log.Error("GetByExternalIdAndProjectId(" + externalId + ", " + projectId + "): Error retrieving model", exc);
                return null;
            }
        }

        /// <summary>
        /// The name of a model in the project database; null when it is not there.
        /// </summary>
        public string GetModelName(string projectDatabase, int modelId)
        {
            try
            {
                DataRow row = DatabaseHelper.ExecuteSingleGetQuery(_projectConnectionString.Replace("[DatabaseName]", projectDatabase),
                    "SELECT Name FROM RevitModels WHERE Id = @Id", true, new Dictionary<string, object> { { "@Id", modelId } });
                return row == null || row["Name"] == DBNull.Value ? null : row["Name"].ToString();
            }
            catch (Exception exc)
            {
                _Log.Error("GetModelName(" + projectDatabase + ", " + modelId + "): Error retrieving model name", exc);
                return null;
            }
        }
    }
}
