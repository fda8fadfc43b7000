using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository over the ProjectPluginSettingTemplates table; read-only, with failures logged and
    /// turned into empty lists rather than thrown.
    /// </summary>
    public class ProjectPluginSettingTemplateDataRepository : IProjectPluginSettingTemplateDataRepository
    {
        #region Fields
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public ProjectPluginSettingTemplateDataRepository(string connectionString)
        {
            // This overload creates its own context, so the repository alone holds it; the other
            // overload uses a context supplied and shared by the caller.
            _dbContext = new RevitDataContext(connectionString);
        }
        public ProjectPluginSettingTemplateDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region ProjectPluginSettingTemplateDataRepository Members
        /// <summary>
        /// Returns a list of all ProjectPluginSettingTemplate's.
        /// </summary>
        /// <returns>A list of all ProjectPluginSettingTemplate's if retrieved successfully; otherwise an empty list.</returns>
        public IList<ProjectPluginSettingTemplate> GetAll()
        {
            try
            {
                // ToList runs the query here, inside the try, so database errors are caught below
                // instead of surfacing later when the caller enumerates.
                return _dbContext.ProjectPluginSettingTemplates.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): Error retrieving ProjectPluginSettingTemplates", ex);
                // Callers cannot tell a failed read from a table with no rows; both give an empty
                // list.
                return new List<ProjectPluginSettingTemplate>();
            }
        }

        /// <summary>
        /// Returns a list of all ProjectPluginSettingTemplate's of the specified type.
        /// <param name="settingType">A string representing the type of setting.</param>
        /// </summary>
        /// <returns>A list of all ProjectPluginSettingTemplate's if retrieved successfully; otherwise an empty list</returns>
        public IList<ProjectPluginSettingTemplate> GetAll(string settingType)
        {
            try
            {
                // The comparison is translated to SQL, so case and whitespace handling follow the
                // database collation. A null settingType gives no rows, because SQL equality with
                // null is never true.
                return _dbContext.ProjectPluginSettingTemplates.Where(ppst => ppst.Type == settingType).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAll({settingType}): Error retrieving ProjectPluginSettingTemplates", ex);
                return new List<ProjectPluginSettingTemplate>();
            }
        }
        #endregion
    }
}
