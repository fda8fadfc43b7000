using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// The IProjectPluginDataRepository interface implemented to provide data access services for the ProjectPlugin class
    /// </summary>
    public class ProjectPluginDataRepository : IProjectPluginDataRepository
    {
        #region FIELDS
        /// <summary>
        /// This is a read-only repository with no Dispose, so its context lives as long as the
        /// repository.
        /// </summary>
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// The constructor for the project plugin data repository. Creates a new DataBaseContext object using the supplied connection string.
        /// </summary>
        /// <param name="connectionString">The connection string for a Sql Server Database</param>
        public ProjectPluginDataRepository(String connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public ProjectPluginDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region METHODS
        public ProjectPlugin GetByName(string name)
        {
            try
            {
                // The name must match exactly as the database collation compares it, and when
                // names repeat only the first row is returned.
                return _dbContext.ProjectPlugins.FirstOrDefault(pp => pp.Name == name);
            }
            catch (Exception ex)
            {
                // Null means either a read failure or no plugin with this name, and only the log
                // tells them apart.
                _Log.Error(@"GetByName(" + name + @"): An exception occured retrieving a ProjectPlugin.", ex);
                return null;
            }
        }

        public IList<ProjectPlugin> GetAll()
        {
            try
            {
                return _dbContext.ProjectPlugins.ToList();
            }
            catch (Exception ex)
            {
                // A failed read returns an empty list, so callers cannot tell it apart from a
                // table with no plugins.
                _Log.Error(@"GetAll(): An exception occured retrieving a ProjectPlugins.", ex);
                return new List<ProjectPlugin>();
            }
        }
        #endregion
    }
}
