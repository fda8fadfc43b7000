/*
 * Level rows: one level by Id, a project's levels, and insert and update methods that return
 * nothing, unlike IRepository's.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface ILevelRepository : IRepository<Level>
    {
        Level GetLevel(int levelId);
        IEnumerable<Level> GetLevels(int projectId);
        void InsertLevel(Level projectSetupLevels);
        void UpdateLevel(Level projectSetupLevel);
    }
}
