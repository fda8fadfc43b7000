/*
 * Reads, adds and removes office fallback rows in the main database, and each call builds its own
 * OfficeFallbackRepository from the stored connection string. Writes insert or delete through that
 * repository and then call Save on the same instance, so the change and its save always share one
 * repository.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// Office fallbacks: after MinutesToWait minutes without a task server of its own office,
    /// a task may go to a server of the fallback office.
    /// </summary>
    public class OfficeFallbackService
    {
        private readonly string _databaseConnectionString;

        public OfficeFallbackService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public IList<OfficeFallback> GetOfficeFallbacks()
        {
            return new OfficeFallbackRepository(_databaseConnectionString).GetAll();
        }

        /// <summary>
        /// The office id is nullable and goes to the repository unchanged, so a null main office is
        /// passed through as it is.
        /// </summary>
        public IList<OfficeFallback> GetFallbacksForOffice(int? mainOfficeId)
        {
            return new OfficeFallbackRepository(_databaseConnectionString).GetByMainOfficeId(mainOfficeId);
        }

        /// <summary>
        /// The minutesThreshold argument is stored as MinutesToWait. The fallback returned is the
        /// object Insert handed back, and Save runs before it is returned.
        /// </summary>
        public OfficeFallback CreateOfficeFallback(int? mainOfficeId, int? fallbackOfficeId, int minutesThreshold)
        {
            var repository = new OfficeFallbackRepository(_databaseConnectionString);
            var fallback = repository.Insert(new OfficeFallback { MainOfficeId = mainOfficeId, FallbackOfficeId = fallbackOfficeId, MinutesToWait = minutesThreshold });
            repository.Save();
            return fallback;
        }

        public void Delete(int officeFallbackId)
        {
            var repository = new OfficeFallbackRepository(_databaseConnectionString);
            repository.Delete(officeFallbackId);
            repository.Save();
        }
    }
}
