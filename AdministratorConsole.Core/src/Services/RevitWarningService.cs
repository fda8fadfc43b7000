/*
 * Lists reported Revit warnings and keeps a running count of how often each was met, keyed by the
 * warning's Guid, through a RevitWarningDataRepository made on each call.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The Revit warnings the clients report, with how often each was met.</summary>
    public class RevitWarningService
    {
        private readonly string _databaseConnectionString;

        public RevitWarningService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public IList<RevitWarning> GetAllRevitWarnings()
        {
            return new RevitWarningDataRepository(_databaseConnectionString).GetAll();
        }

        /// <summary>Adds to the count of a warning (by its Guid), or records a warning not met before.</summary>
        public void UpdateWarningEncountered(RevitWarning warning, int addToEncountered)
        {
            var repository = new RevitWarningDataRepository(_databaseConnectionString);
            // The stored row is found by Guid only. The incoming warning's other fields are used
            // only when no row exists, and they are not copied onto an existing row.
            var stored = repository.Get(warning.Guid);
            if (stored == null)
            {
                // A new row starts its count at addToEncountered, not at the incoming warning's
                // own Encountered value.
                repository.Insert(new RevitWarning
                {
                    Guid = warning.Guid,
                    Type = warning.Type,
                    Name = warning.Name,
                    Description = warning.Description,
                    RevitSeverity = warning.RevitSeverity,
                    DalrafenSeverity = warning.DalrafenSeverity,
                    Encountered = addToEncountered
                });
            }
            else
            {
                // Counts add up: a stored count of 3 with addToEncountered 2 becomes 5, and a
                // negative value lowers the count.
                stored.Encountered += addToEncountered;
            }
            repository.Save("UpdateWarningEncountered");
        }
    }
}
