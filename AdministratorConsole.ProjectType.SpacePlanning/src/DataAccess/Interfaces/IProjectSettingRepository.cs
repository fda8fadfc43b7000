/*
 * Project settings keyed by name, project and category, read singly or as one category's list,
 * plus the project's active FFE catalog; it does not extend IRepository.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IProjectSettingRepository
    {
        ProjectSetting Get(string name, int projectId, string category);
        List<ProjectSetting> Get(int projectId, string category);
        void Update(ProjectSetting setting);
        FFECatalog GetActiveFFECatalog(int projectId);
    }
}
