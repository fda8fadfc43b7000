/*
 * Returns the Revit command records logged within a range of whole days, read through an
 * IRevitDataContext that is built from a connection string or passed in. A query error is logged
 * and returns null rather than a list.
 */
using AdministratorConsole.Core.DataAccess.Interfaces;
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System;
using System.Data.Linq;
using System.Linq;
using log4net;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess.Classes
{
    public class RevitCommandDataRepository : IRevitCommandDataRepository
    {
        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RevitCommandDataRepository(string databaseConnectionString)
        {
            // The repository creates its own context from the connection string and also keeps the
            // string.
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
        }

        public RevitCommandDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<RevitCommand> GetCommands(DateTime startDate, DateTime endDate)
        {
            try
            {
                // Only calendar dates are compared, so both ends cover whole days. A start at
                // 18:00 and an end at 01:00 two days later take everything logged on all three
                // days. Rows with no DateTimeLogged or no RevitSession are left out.
                return _dbContext.RevitCommands.Where(c => c.DateTimeLogged.HasValue && c.DateTimeLogged.Value.Date >= startDate.Date && c.DateTimeLogged.Value.Date <= endDate.Date && c.RevitSession != null).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error(string.Format("GetCommands({0}, {1}): Error retrieving revit commands", startDate, endDate), ex);
                // Unlike the other repositories' list methods, this one returns null on error, so
                // callers must check for null and not only for an empty list.
                return null;
            }
        }

    }
}
