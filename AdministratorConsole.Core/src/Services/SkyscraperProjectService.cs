/*
 * Lists the A360 and BIM360 hub projects through one SkyscraperProjectDataAccess. The service
 * holds that data access for its whole life and releases it in Dispose, so an instance should be
 * disposed after use and not used afterwards.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The A360 and BIM360 projects the monitoring service found on the hubs (hub types "A360" and "BIM360").</summary>
    public class SkyscraperProjectService : IDisposable
    {
        private readonly SkyscraperProjectDataAccess _dataAccess;

        public SkyscraperProjectService(string databaseConnectionString)
        {
            _dataAccess = new SkyscraperProjectDataAccess(databaseConnectionString);
        }

        public IList<SkyscraperProject> GetAllAvailableA360SkyscraperProjects()
        {
            // The hub type is passed as a literal string, "A360" here and "BIM360" below, and the
            // data access selects projects by that text.
            return _dataAccess.GetAllAvailable("A360");
        }

        public IList<SkyscraperProject> GetAllAvailableBIM360SkyscraperProjects()
        {
            return _dataAccess.GetAllAvailable("BIM360");
        }

        public void Dispose()
        {
            _dataAccess.Dispose();
        }
    }
}
