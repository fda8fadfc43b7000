/*
 * Gives typed data access for RevitModel. The only member is a constructor that takes a
 * per-project connection string; everything else comes from BaseRepository and the interface.
 */
using System.ComponentModel.Composition;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Globals;
using Dapper;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class RevitModelRepository : BaseRepository<RevitModel>, IRevitModelRepository
    {
        /// <summary>
        /// Passes the caller's database on to the base repository, as ActualSpaceRepository does.
        /// </summary>
        public RevitModelRepository(string projectDatabase) : base(projectDatabase) {}
    }
}
