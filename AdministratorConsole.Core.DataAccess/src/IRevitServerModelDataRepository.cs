using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IRevitServerModelDataRepository
    {
        RevitServerModel LookupRevitServerModelByGuid(string modelId);
        RevitServerModel LookupRevitServerModelByPath(string modelPath);
        RevitServerModel GetByExternalIdAndProjectId(string externalId, int projectId);
        /// <summary>
        /// Takes the project database name with the model id, like GetProjectModelLastExported.
        /// </summary>
        string GetModelName(string projectDatabase, int modelId);
    }
}
