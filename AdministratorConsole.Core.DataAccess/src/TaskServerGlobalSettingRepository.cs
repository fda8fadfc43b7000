/*
 * Reads and updates task server global settings, matching group and setting names ignoring case
 * and surrounding spaces. Each method catches its own exceptions. Single lookups return null on
 * error, the unfiltered list returns an empty list, and the group list returns null. Updates
 * change the tracked entity and submit it, returning true only when the submit succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Threading.Tasks;
using AdministratorConsole.Core.Models.DB;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public class TaskServerGlobalSettingRepository : ITaskServerGlobalSettingRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        IRevitDataContext _dbContext;

        public TaskServerGlobalSettingRepository(string databaseConnectionString)
        {
            this._dbContext = new RevitDataContext(databaseConnectionString);
        }

        public TaskServerGlobalSettingRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }

        /// <summary>
        /// Both GroupName and Name must match after trimming and lowercasing. For example, ("Email
        /// ", "SMTP") finds GroupName "email", Name "smtp". With duplicates, FirstOrDefault returns
        /// the first row.
        /// </summary>
        public TaskServerGlobalSetting GetSetting(string categoryName, string settingName)
        {
            TaskServerGlobalSetting settings;

            try
            {
                settings = this._dbContext.TaskServerGlobalSettings
                .FirstOrDefault(setting => setting.GroupName.Trim().ToLower() == categoryName.Trim().ToLower() &&
                                    setting.Name.Trim().ToLower() == settingName.Trim().ToLower());
            }
            catch(Exception ex)
            {
                _Log.Error("GetSetting(): An exception occured retrieving settings", ex);
                return null;
            }

            return settings;
        }

        /// <summary>
        /// Searches across all groups. If the same name exists in several groups, whichever row
        /// comes first is returned.
        /// </summary>
        public TaskServerGlobalSetting GetSetting(string settingName)
        {
            TaskServerGlobalSetting settings;

            try
            {
                settings = this._dbContext.TaskServerGlobalSettings
                .FirstOrDefault(setting => setting.Name.Trim().ToLower() == settingName.Trim().ToLower());
            }
            catch (Exception ex)
            {
                _Log.Error("GetSetting(): An exception occured retrieving settings", ex);
                return null;
            }

            return settings;
        }

        /// <summary>
        /// Get all task server global settings
        /// </summary>
        /// <returns>List of settings that have everything. As a result sensitive data has to be removed in the service</returns>
        public IList<TaskServerGlobalSetting> GetSettings()
        {
            IList<TaskServerGlobalSetting> settings;
            try
            {
                settings = this._dbContext.TaskServerGlobalSettings.ToList();
                return settings;
            }
            catch (Exception ex)
            {
                _Log.Error("GetSettings(): An exception occured retrieving settings", ex);
                return new List<TaskServerGlobalSetting>();
            }
        }

        /// <summary>
        /// Returns null on error, unlike the parameterless overload's empty list, so callers must
        /// handle both null and empty.
        /// </summary>
        public IList<TaskServerGlobalSetting> GetSettings(string categoryName)
        {
            IList<TaskServerGlobalSetting> settings;

            try
            {
                settings = this._dbContext.TaskServerGlobalSettings.Where(setting => setting.GroupName.Trim().ToLower() == categoryName.Trim().ToLower()).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetSettings({categoryName}): An exception occured retrieving settings", ex);
                return null;
            }

            return settings;
        }

        /// <summary>
        /// SingleOrDefault throws when the name exists in more than one group. That is logged and
        /// treated as not found, so the method returns false. This overload writes Value whatever
        /// the setting's Type is, and stores a null settingValue as null.
        /// </summary>
        public bool UpdateSetting(string settingName, string settingValue)
        {
            TaskServerGlobalSetting taskServerGlobalSetting;

            try
            {
                taskServerGlobalSetting = this._dbContext.TaskServerGlobalSettings.SingleOrDefault(setting => setting.Name.Trim().ToLower() == settingName.Trim().ToLower());
            }
            catch (Exception ex)
            {
                _Log.Error($"UpdateSetting({settingName}): An exception occured retrieving a Task Server Global Setting.", ex);
                taskServerGlobalSetting = null;
            }

            if (taskServerGlobalSetting != null)
            {
                // The entity is tracked by the context, so changing Value here is enough for
                // SubmitChanges to write it.
                taskServerGlobalSetting.Value = settingValue;
                try
                {
                    this._dbContext.SubmitChanges();
                    return true;
                }
                catch (Exception ex)
                {
                    _Log.Error($"UpdateSetting(): An exception occured updating the database", ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on both group and name. Returns false when the row is missing, when it is
        /// ambiguous, or when the submit fails.
        /// </summary>
        public bool UpdateSetting(string categoryName, string settingName, string settingValue, string state)
        {
            TaskServerGlobalSetting taskServerGlobalSetting;

            try
            {
                taskServerGlobalSetting = this._dbContext.TaskServerGlobalSettings.SingleOrDefault(setting => setting.GroupName.Trim().ToLower() == categoryName.Trim().ToLower() &&
                                    setting.Name.Trim().ToLower() == settingName.Trim().ToLower());
            }
            catch (Exception ex)
            {
                _Log.Error($"UpdateSetting({categoryName}, {settingName}): An exception occured retrieving a Task Server Global Setting.", ex);
                taskServerGlobalSetting = null;
            }


            if (taskServerGlobalSetting != null)
            {
                // Settings of Type "Password" keep their stored Value; only their State changes.
                // Other types store a null value as an empty string.
                if (taskServerGlobalSetting.Type != "Password")
                {
                    taskServerGlobalSetting.Value = settingValue ?? "";
                }
                // State is assigned even when null, and even for Password settings.
                taskServerGlobalSetting.State = state;
                try
                {
                    this._dbContext.SubmitChanges();
                    return true;
                }
                catch (Exception ex)
                {
                    _Log.Error($"UpdateSetting(): An exception occured updating the database", ex);
                }
            }
            return false;
        }
    }
}
