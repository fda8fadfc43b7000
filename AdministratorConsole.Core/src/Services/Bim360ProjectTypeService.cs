/*
 * Wraps a project-type repository, built either from a connection string or from an existing data
 * context, and logs each call. GetActives passes the query straight through, while Add turns any
 * insert failure into a logged error and a null result.
 */
using AdministratorConsole.Core.DataAccess.Classes;
using AdministratorConsole.Core.DataAccess.Interfaces;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AdministratorConsole.Core.Services
{
    public class Bim360ProjectTypeService
    {

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IBim360ProjectTypeRepository _bim360ProjectTypeRepository;

        public Bim360ProjectTypeService(string databaseConnectionString)
        {
            _bim360ProjectTypeRepository = new Bim360ProjectTypeRepository(databaseConnectionString);
        }

        /// <summary>
        /// Builds the repository on a context the caller supplies rather than on a connection
        /// string.
        /// </summary>
        public Bim360ProjectTypeService(IRevitDataContext context)
        {
            _bim360ProjectTypeRepository = new Bim360ProjectTypeRepository(context);
        }

        public List<Bim360ProjectType> GetActives()
        {
            _logger.Info("GetActives() - Retrieving active Bim360ProjectTypes.");
            return _bim360ProjectTypeRepository.GetActives();
        }

        public Bim360ProjectType Add(Bim360ProjectType bim360ProjectType)
        {
            // Reads Name and DisplayName before the try block, so a null argument throws to the
            // caller rather than being logged.
            string methodSig = "Add(bim360ProjectType) With name: " + bim360ProjectType.Name + " and display name: " + bim360ProjectType.DisplayName;
            _logger.Info(methodSig + " - Adding Bim360ProjectType .");
            Bim360ProjectType bim360ProjectTypeInsert = null;
            try
            {
                bim360ProjectTypeInsert = _bim360ProjectTypeRepository.Insert(bim360ProjectType);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; callers detect failure only by the null return.
                _logger.Error(methodSig + " - There was an error adding the Bim360ProjectType. Error: " + ex.Message, ex);
            }
            return bim360ProjectTypeInsert;
        }
    }
}
