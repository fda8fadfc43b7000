/*
 * Declares lookup, insert and delete of a ProjectAdministrator entry.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IProjectAdministratorDataRepository
    {
        /// <summary>
        /// An entry is found by the pair of project id and user id.
        /// </summary>
        ProjectAdministrator Get(int projectId, int userId);
        void Insert(ProjectAdministrator projectAdministrator);
        void Delete(ProjectAdministrator projectAdministrator);
    }
}
