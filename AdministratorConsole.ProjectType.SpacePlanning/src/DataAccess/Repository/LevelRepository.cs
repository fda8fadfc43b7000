/*
 * Reads and writes project levels on the shared database. The single-level lookup and the writes
 * delegate to the inherited BaseRepository members, and only the list query is written out in SQL.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Dapper;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class LevelRepository : BaseRepository<Level>, ILevelRepository
    {
        public LevelRepository() : base(DatabaseConnectionStrings.DatabaseConnectionString) { }

        public Level GetLevel(int levelId)
        {
            // Looks up by the numeric primary key, not by ExternalId.
            return GetById(levelId);
        }
        
        public IEnumerable<Level> GetLevels(int projectId)
        {
            // Sorted by Ordinal first; levels with the same Ordinal are then ordered by Name. For
            // example, Ordinal 1 "B" comes after Ordinal 1 "A" but before Ordinal 2 "A".
            var sqlQuery = @"
                SELECT Id
                        , ExternalId
                        , Name
                        , Ordinal
                        , TotalArea
                        , NetSquareFeet
                        , RevitLevel
                        , ProjectId 
                FROM SpaceProgramLevel 
                WHERE ProjectId = @ProjectId
                ORDER BY Ordinal, Name
            ";

            return Get(c => c.Query<Level>(sqlQuery, new { ProjectId = projectId }));
        }

        public void InsertLevel(Level projectSetupLevels)
        {
            Insert(projectSetupLevels);
        }

        public void UpdateLevel(Level projectSetupLevel)
        {
            Update(projectSetupLevel);
        }
    }
}
