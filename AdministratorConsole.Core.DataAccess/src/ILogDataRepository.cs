/*
 * Declares reads of Log rows for the whole server or for one project within an optional date
 * range, plus an insert and Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ILogDataRepository
    {
        /// <summary>
        /// Both date bounds are nullable.
        /// </summary>
        List<Log> GetAllServerLogs(DateTime? startDate, DateTime? endDate);
        List<Log> GetAllProjectLogs(int projectId, DateTime? startDate, DateTime? endDate);
        void Insert(Log log);
        void Save();
    }
}
