using AdministratorConsole.Core.Models.DB;

using log4net;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Access to project plugin settings. Reads return an empty list or null on failure, and Delete
    /// returns false.
    /// </summary>
    public class ProjectPluginSettingDataRepository : IProjectPluginSettingDataRepository
    {
        #region Fields

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public ProjectPluginSettingDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }
        public ProjectPluginSettingDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region IProjectPluginSettingDataRepository
        public IList<ProjectPluginSetting> GetAll()
        {
            try
            {
                return _dbContext.ProjectPluginSettings.ToList();
            }
            catch (Exception exc)
            {
                _Log.Error("GetAll(): Error retrieving ProjectPluginSettings", exc);
                return new List<ProjectPluginSetting>();
            }
        }
        public IList<ProjectPluginSetting> GetAllByType(string type)
        {
            try
            {
                // Type is compared exactly, so differences in case or spacing give no match.
                return _dbContext.ProjectPluginSettings.Where(pps => pps.Type == type).ToList();
            }
            catch (Exception exc)
            {
                _Log.Error("GetAllByType(" + type + "): Error retrieving ProjectPluginSettings", exc);
                return new List<ProjectPluginSetting>();
            }
        }
        public ProjectPluginSetting Get(int projectPluginSettingId)
        {
            try
            {
                // FirstOrDefault tolerates duplicate ids, unlike the offices lookup, and returns
                // null when none match.
                return _dbContext.ProjectPluginSettings.FirstOrDefault(pps => pps.Id == projectPluginSettingId);
            }
            catch (Exception exc)
            {
                _Log.Error("ProjectPluginSetting(" + projectPluginSettingId + "): Error retrieving ProjectPluginSetting", exc);
                return null;
            }
        }
        public ProjectPluginSetting Insert(ProjectPluginSetting projectPluginSetting)
        {
            try
            {
                _dbContext.ProjectPluginSettings.InsertOnSubmit(projectPluginSetting);
                Save();

                return projectPluginSetting;
            }
            catch (Exception exc)
            {
                _Log.Error("Insert(): An exception occured inserting ProjectPluginSetting", exc);
                return null;
            }
        }
        public bool Delete(int projectPluginSettingId)
        {
            try
            {
                // ToList materializes the matches before any are queued for deletion. An unknown
                // id deletes nothing and still returns true.
                foreach (ProjectPluginSetting projectSetting in _dbContext.ProjectPluginSettings.Where(pps => pps.Id == projectPluginSettingId).ToList())
                {
                    _dbContext.ProjectPluginSettings.DeleteOnSubmit(projectSetting);
                }

                Save();
                return true;
            }
            catch (Exception exc)
            {
                _Log.Error("Delete(" + projectPluginSettingId + "): An exception occured inserting ProjectPluginSetting", exc);
                return false;
            }
        }
        #endregion

        #region Helpers
        public void Save()
        {
            // Unlike the other repositories, Save has no catch block; its exceptions go straight
            // to the caller's handler.
            _dbContext.SubmitChanges();
        }
        #endregion
    }
}
