/*
 * Looks up offices, the offices of a user, and, for a set of offices, their task processors and
 * projects. Each call opens a fresh OfficeRepository on the stored connection string.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    public class OfficeService
    {
        private readonly string _databaseConnectionString;

        public OfficeService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public IList<Office> GetOffices()
        {
            return new OfficeRepository(_databaseConnectionString).GetAll();
        }

        public Office GetOffice(int officeId)
        {
            return new OfficeRepository(_databaseConnectionString).Get(officeId);
        }

        public IList<Office> GetOfficesByUserId(int userId)
        {
            return new OfficeRepository(_databaseConnectionString).GetByUserId(userId);
        }

        /// <summary>
        /// Only the offices' Id values reach the repository, gathered into an array. An empty
        /// sequence gives an empty array, and a null one makes Select throw before any query runs.
        /// </summary>
        public IList<TaskProcessor> GetOfficeTaskProcessors(IEnumerable<Office> offices)
        {
            return new OfficeRepository(_databaseConnectionString).GetTaskProcessors(offices.Select(o => o.Id).ToArray());
        }

        public IList<Project> GetOfficeProjects(IEnumerable<Office> offices)
        {
            return new OfficeRepository(_databaseConnectionString).GetProjects(offices.Select(o => o.Id).ToArray());
        }
    }
}
