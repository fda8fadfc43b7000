/*
 * Loads the settings rows of one project for one category. The category enum is turned into the
 * name stored in the category table before comparing. A fresh data context is opened per call, and
 * errors are logged and reported as null rather than as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static Telsavia.Tasks.DataServices.ProjectSettingsService;
using log4net;

namespace Telsavia.Tasks.DataAccess
{
    class ProjectSettingsDataAccess
    {

        #region logging
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion


        private readonly string _connStr = string.Empty;

        internal ProjectSettingsDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        public IList<ProjectSetting> GetSettings(int projectId, ProjectSettingCategoryType categoryName)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // Both sides are trimmed and lower-cased, so a stored "BIM 360 Docs " still
                    // matches BIM360Docs.
                    return (from ps in context.ProjectSettings
                        where (ps.ProjectId == projectId && ps.ProjectSettingCategory.Name.Trim().ToLower() == convertCategoryName(categoryName).Trim().ToLower())
                           select ps).ToList();
                }

            }
            catch (Exception ex)
            {
                _log.Error("GetSettings(): An exception occured retrieving project settings for " + projectId, ex);
                return null;
            }
        }

        /// <summary>
        /// Only BIM360Docs needs a spelled-out name with spaces; every other value falls back to
        /// its enum identifier, so a new enum member matches only if the table uses the same
        /// spelling.
        /// </summary>
        private string convertCategoryName(ProjectSettingCategoryType categoryName)
        {
            switch (categoryName)
            {
                case ProjectSettingCategoryType.BIM360Docs: return "BIM 360 Docs";
                case ProjectSettingCategoryType.TaskParameters: return "TaskParameters";
                default:
                    return categoryName.ToString();
            }
        }


    }
}
