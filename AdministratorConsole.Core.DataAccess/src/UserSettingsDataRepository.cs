using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Stores per-user named settings; names are matched trimmed and case-insensitively.
    /// </summary>
    public class UserSettingsDataRepository : IUserSettingsDataRepository
    {
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UserSettingsDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
        }

        public UserSettingsDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public UserSetting GetSetting(int userId, string settingName)
        {
            try
            {
                // More than one matching row throws inside SingleOrDefault and comes back as null,
                // which UpdateSetting treats as missing.
                return _dbContext.UserSettings.SingleOrDefault(s => s.UserId == userId && s.Name.Trim().ToLower() == settingName.Trim().ToLower());
            }
            catch (System.Exception e)
            {
                _Log.Error($"GetSetting(): An exception occured retrieving setting", e);
                return null;
            }
        }
        /// <summary>
        /// Does not check for an existing setting of the same name, so duplicates are possible and
        /// would then break GetSetting.
        /// </summary>
        public bool InsertSetting(int userId, string settingName, string settingValue)
        {
            UserSetting setting = new UserSetting()
            {
                UserId = userId,
                Name = settingName,
                Value = settingValue
            };

            // Queued before the try, so if the submit fails the setting stays pending on the
            // context and is retried by the next Save.
            _dbContext.UserSettings.InsertOnSubmit(setting);

            try
            {
                Save();
                return true;
            }
            catch (System.Exception e)
            {
                _Log.Error($"InsertSetting(): An exception occured inserting project setting", e);
                return false;
            }
        }
        /// <summary>
        /// Only updates an existing setting; a missing one returns false without inserting.
        /// </summary>
        public bool UpdateSetting(int userId, string settingName, string settingValue)
        {
            UserSetting setting = GetSetting(userId, settingName);
            if (setting != null)
            {
                try
                {
                    setting.Value = settingValue;
                    Save();

                    return true;
                }
                catch (System.Exception e)
                {
                    _Log.Error($"UpdateSetting(): Error updating user setting", e);
                    return false;
                }
            }
            else
            {
                _Log.Info($"UpdateSetting(): Unable to find user setting {settingName}");
                return false;
            }
        }
        /// <summary>
        /// Queries run as the loop iterates, and all deletes go out in one submit.
        /// </summary>
        public bool DeleteAllByUserId(int userId)
        {
            try
            {
                //Delete all settings
                foreach (UserSetting s in _dbContext.UserSettings.Where(setting => setting.UserId == userId))
                {
                    _dbContext.UserSettings.DeleteOnSubmit(s);
                }

                Save();

                return true;
            }
            catch (System.Exception e)
            {
                _Log.Error($"DeleteAllByUserId({userId}): An exception occured deleting user settings.", e);
                return false;
            }
        }

        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
