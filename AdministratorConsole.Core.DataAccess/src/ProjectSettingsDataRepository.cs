using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public class ProjectSettingsDataRepository : IProjectSettingsDataRepository
    {
        /// <summary>
        /// The logger is named after the declaring type, so entries can be filtered by repository.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public ProjectSettingsDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
        }

        public ProjectSettingsDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        #region QUERY

        public IList<ProjectSetting> GetSettings(int projectId, string categoryName)
        {

            ProjectSettingCategory projectSettingCategory = null;

            // Get the appropriate project setting category 
            try
            {
                // Category names are compared trimmed and lowercased on both sides, so " General"
                // and "general" both find the same category. A null categoryName throws here and
                // yields an empty list.
                projectSettingCategory = _dbContext.ProjectSettingCategories.FirstOrDefault(psc => psc.Name.Trim().ToLower() == categoryName.Trim().ToLower());
            }
            catch (Exception e)
            {
                _Log.Error("GetSettings(): An exception occured retrieving project setting categories", e);
                // Every failure path returns an empty list, so callers cannot tell an error from a
                // category that has no settings.
                return new List<ProjectSetting>();
            }

            if (projectSettingCategory != null)
            {
                try
                {
                    return _dbContext.ProjectSettings.Where(ps => ps.ProjectId == projectId && ps.CategoryId == projectSettingCategory.Id).ToList();
                }
                catch (Exception e)
                {
                    _Log.Error("GetSettings(): An exception occured retrieving settings", e);
                    return new List<ProjectSetting>();
                }
            }
            else
            {
                _Log.Info("GetSettings(): Unable to find project setting category '" + categoryName + "'");
                return new List<ProjectSetting>();
            }
        }

        /// <summary>
        /// Get the project settings from the given project id, setting category name, and list of setting names
        /// </summary>
        /// <param name="projectId">The project id from which to get the settings</param>
        /// <param name="categoryName">The setting category whose settings we would like to get</param>
        /// <param name="settingNames">An array of setting names among the category whose values we would like to get</param>
        /// <returns></returns>
        public IList<ProjectSetting> GetSettings(int projectId, string categoryName, string[] settingNames)
        {
            try
            {
                return
                    _dbContext.ProjectSettings.Where(
                        ps =>
                        ps.ProjectId == projectId && ps.ProjectSettingCategory.Name.Trim().ToLower() == categoryName.Trim().ToLower()
                        && settingNames.Contains(ps.Name)).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetSettings(): An exception occured retrieving settings", e);
                return new List<ProjectSetting>();
            }
        }

    	public ProjectSettingCategory GetCategory(string categoryName)
    	{
    		try
    		{
    			return
    				_dbContext.ProjectSettingCategories.SingleOrDefault(psc => psc.Name.Trim().ToLower() == categoryName.Trim().ToLower());
    		}
    		catch (Exception e)
    		{
    			_Log.Error("GetCategory(): An exception occured retrieving category setting", e);
    			return null;
    		}
    	}

    	public ProjectSetting GetSetting(int projectId, string categoryName, string settingName)
        {
            try
            {
                // Any lookup that matches more than one row makes SingleOrDefault throw, and the
                // method returns null, the same as when nothing is found.
                return _dbContext.ProjectSettings.SingleOrDefault(s =>
                    s.ProjectId == projectId && s.ProjectSettingCategory.Name.Trim().ToLower() == categoryName.Trim().ToLower() &&
                    s.Name.Trim().ToLower() == settingName.Trim().ToLower());
            }
            catch (Exception e)
            {
                _Log.Error("GetSetting(): An exception occured retrieving setting", e);
                return null;
            }
        }

        public ProjectSetting GetSetting(int projectId, int categoryId, string settingName)
        {
            try
            {
                return _dbContext.ProjectSettings.SingleOrDefault(s =>
                    s.ProjectId == projectId && s.CategoryId == categoryId &&
                    s.Name.Trim().ToLower() == settingName.Trim().ToLower());

            }
            catch (Exception e)
            {
                _Log.Error("GetSetting(): An exception occured retrieving setting", e);
                return null;
            }

        }

        /// <summary>
        /// Get's a setting from the project setting table given the project id and setting name
        /// </summary>
        /// <param name="projectId">The project id from which we would like to get setting from</param>
        /// <param name="settingName">The setting name we would like to get</param>
        /// <returns>The project setting retrieval</returns>
        public ProjectSetting GetSetting(int projectId, string settingName)
        {
            try
            {
                // This ignores the category. If the same setting name exists in two categories of
                // one project, this throws and returns null.
                return _dbContext.ProjectSettings.SingleOrDefault(s =>
                    s.ProjectId == projectId &&
                    s.Name.Trim().ToLower() == settingName.Trim().ToLower());
            }
            catch (Exception e)
            {
                _Log.Error("GetSetting(): An exception occured retrieving setting", e);
                return null;
            }
        }

        #endregion

        #region INSERT

        /// <summary>
        /// Inserts the project setting provided
        /// </summary>
        /// <param name="projectSetting"></param>
        public bool InsertSetting(ProjectSetting projectSetting)
        {
			// The duplicate check compares project, category id and the trimmed, lowercased name,
			// the same key GetSetting uses. If the lookup itself fails it returns null and the
			// insert goes ahead.
			if (GetSetting(projectSetting.ProjectId, projectSetting.CategoryId, projectSetting.Name) != null)
			{
				_Log.Info("Setting " + projectSetting.Name + " already exists for project id " + projectSetting.ProjectId);
				return false;
            }

            // The entity is queued before the try; if Save fails it is taken off the context again.
            _dbContext.ProjectSettings.InsertOnSubmit(projectSetting);

            try
            {
                Save();
                return true;
            }
            catch (Exception e)
            {
                _Log.Error("InsertSetting(): An exception occured inserting project setting", e);
                _dbContext.ProjectSettings.DeleteOnSubmit(projectSetting);
                return false;
            }
        }

        /// <summary>
        /// Upssert the given set of <see cref="ProjectSetting"/> into the <see cref="RevitDataContext.ProjectSettings"/> table. If the <see cref="ProjectSetting"/> rows exists it will UPDATE their value  property if it doesn't it will INSERT the row.
        /// </summary>
        /// <param name="projectSettings">The list of project settings</param>
        public bool UpsertProjectSettings(List<ProjectSetting> projectSettings)
        {
            bool success = false;
            var pendingChanges = new List<Action>();
            foreach (ProjectSetting projectSetting in projectSettings)
            {
                // Rows are matched only by Id. A setting whose Id is not found, such as a new row
                // with Id 0, is treated as new and inserted.
                ProjectSetting localProjectSetting = _dbContext.ProjectSettings.FirstOrDefault(x => x.Id == projectSetting.Id);
                if (localProjectSetting == null)
                {

					// Unlike the other lookups, this category match is exact: it does not trim or
					// ignore case. A category named "General " in the input will not match
					// "General".
					var settingCategory = _dbContext.ProjectSettingCategories.FirstOrDefault(x => x.Name == projectSetting.ProjectSettingCategory.Name);

                    if (settingCategory == null)
                    {
                        _Log.Error("UpsertProjectSettings(List<ProjectSetting> projectSettings) - Category " + projectSetting.ProjectSettingCategory.Name + " does not exist.");
                        // This returns on the first unknown category. Inserts and updates queued
                        // for earlier items are undone, last first, so they are not left in the
                        // shared context.
                        pendingChanges.Reverse();
                        pendingChanges.ForEach(undo => undo());
                        return success;
                    }

                    _Log.Info("UpdateSetting(List<ProjectSetting> projectSettings) - Inserting " + projectSetting.Name + ".");

                    // A new row is built instead of inserting the caller's object, so only
                    // CategoryId, ProjectId, Name and Value are carried over. The caller's Id and
                    // category object are not attached to the context.
                    localProjectSetting = new ProjectSetting();
                    localProjectSetting.CategoryId = settingCategory.Id;
                    localProjectSetting.ProjectId = projectSetting.ProjectId;
                    localProjectSetting.Name = projectSetting.Name;
                    localProjectSetting.Value = projectSetting.Value;

                    _dbContext.ProjectSettings.InsertOnSubmit(localProjectSetting);
                    pendingChanges.Add(() => _dbContext.ProjectSettings.DeleteOnSubmit(localProjectSetting));
                    continue;
                }

                // Only Value is copied onto an existing row. Changes to name, project or category
                // in the input are ignored.
                var previousValue = localProjectSetting.Value;
                pendingChanges.Add(() => localProjectSetting.Value = previousValue);
                localProjectSetting.Value = projectSetting.Value;
            }

            _Log.Info("UpdateSetting(List<ProjectSetting> projectSettings) - Saving the list of project setting");


            // There is no try here, so a submit error propagates to the caller instead of
            // returning false. Nothing from the batch is written unless the whole submit succeeds.
            Save();
            success = true;
            return success;
        }

        /// <summary>
        /// Inserts a new category
        /// </summary>
        /// <param name="projectSettingCategory"></param>
        /// <returns></returns>
        public bool InsertCategory(ProjectSettingCategory projectSettingCategory)
        {
            _dbContext.ProjectSettingCategories.InsertOnSubmit(projectSettingCategory);

            try
            {
                Save();
                return true;
            }
            catch (Exception e)
            {
                _Log.Error("InsertCategory(): An exception occured inserting project setting category", e);
                _dbContext.ProjectSettingCategories.DeleteOnSubmit(projectSettingCategory);
                return false;
            }
        }

        #endregion

        #region DELETE

        /// <summary>
        /// Deletes a setting for the provided project
        /// </summary>
        /// <param name="projectId">The project id</param>
        /// <param name="settingName">The name of the setting to be deleted</param>
        /// <returns>Boolean weather the delete() function was successful or not</returns>
        public bool DeleteSetting(int projectId, string settingName)
        {
            try
            {
                // Removes the named setting from every category of the project. The list is
                // materialised first so nothing is deleted while the query is still being read. If
                // no rows match, Save has nothing to submit and the method still returns true.
                IEnumerable<ProjectSetting> settingsList =
                    _dbContext.ProjectSettings.Where(
                        ps => ps.ProjectId == projectId && ps.Name.Trim().ToLower() == settingName.Trim().ToLower()).ToList();

                foreach (ProjectSetting projectSetting in settingsList)
                {
                    _dbContext.ProjectSettings.DeleteOnSubmit(projectSetting);
                }

                try
                {
                    Save();

                    return true;
                }
                catch (Exception e)
                {
                    _Log.Error("DeleteSetting(" + projectId + ", " + settingName + "): An exception occured deleting project setting", e);
                    return false;
                }
            }
            catch (Exception e)
            {
                _Log.Error("Error deleting project setting", e);
                return false;
            }
        }

        /// <summary>
        /// Delete a setting with project Id, category Id and setting Name
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="categoryId"></param>
        /// <param name="settingName"></param>
        /// <returns></returns>
        public bool DeleteSetting(int projectId, int categoryId, string settingName)
        {
            try
            {
                // Same as the overload above, but limited to one category. A missing setting still
                // returns true.
                IEnumerable<ProjectSetting> settingsList =
                    _dbContext.ProjectSettings.Where(
                        ps => ps.ProjectId == projectId && ps.CategoryId == categoryId && ps.Name.Trim().ToLower() == settingName.Trim().ToLower()).ToList();

                foreach (ProjectSetting projectSetting in settingsList)
                {
                    _dbContext.ProjectSettings.DeleteOnSubmit(projectSetting);
                }

                try
                {
                    Save();

                    return true;
                }
                catch (Exception e)
                {
                    _Log.Error("DeleteSetting(" + projectId + ", " + settingName + "): An exception occured deleting project setting", e);
                    return false;
                }
            }
            catch (Exception e)
            {
                _Log.Error("Error deleting project setting", e);
                return false;
            }

        }

        /// <summary>
        /// Deletes all the project settings from the given project and setting category name
        /// </summary>
        /// <param name="projectId">The project id of whose settings we would like to delete</param>
        /// <param name="categoryName">The setting category which we would like to delete the settings from </param>
        /// <returns></returns>
        public bool DeleteSettings(int projectId, string categoryName)
        {
            ProjectSettingCategory projectSettingCategory = null;

            try
            {
                // Get the appropriate project setting category 
                projectSettingCategory = _dbContext.ProjectSettingCategories.FirstOrDefault(psc => psc.Name.Trim().ToLower() == categoryName.Trim().ToLower());
            }
            catch (Exception e)
            {
                _Log.Error("DeleteSettings(" + projectId + ", " + categoryName + "): An exception occured retrieving project setting categories", e);
                return false;
            }

            if (projectSettingCategory != null)
            {
                //Grab all the settings we need to delete.
                List<ProjectSetting> settingsList = _dbContext.ProjectSettings.Where(ps => ps.ProjectId == projectId
                                                                                           && ps.CategoryId == projectSettingCategory.Id).ToList();

                //Delete each setting
                foreach (ProjectSetting projectSetting in settingsList)
                {
                    _dbContext.ProjectSettings.DeleteOnSubmit(projectSetting);
                }

                try
                {
                    Save();
                    return true;
                }
                catch (Exception e)
                {
                    _Log.Error("DeleteSettings(" + projectId + ", " + categoryName + "): An exception occured deleting project settings", e);
                    return false;
                }

            }

            _Log.Info("DeleteSettings(" + projectId + ", " + categoryName + "): Unable to find project setting category '" + categoryName + "'");
            // An unknown category returns false. This differs from DeleteSetting, which returns
            // true when nothing matches.
            return false;
        }

        /// <summary>
        /// Deletes the setting categories with the given name
        /// </summary>
        /// <param name="categoryName">The name of the category to delete</param>
        public bool DeleteCategory(string categoryName)
        {
            #region Delete the categories

            // Get all project setting categories with this name and delete them
            foreach (ProjectSettingCategory projectSettingCategory in
                _dbContext.ProjectSettingCategories.Where(psc => psc.Name.Trim().ToLower() == categoryName.Trim().ToLower()))
            {
                _dbContext.ProjectSettingCategories.DeleteOnSubmit(projectSettingCategory);
            }

            #endregion

            #region Persist to the database

            // Persist to the database
            try
            {
                Save();
                return true;
            }
            catch (Exception e)
            {
                _Log.Error("DeleteCategory(" + categoryName + "): An exception occured deleting the category", e);
                return false;
            }

            #endregion
        }

        #endregion

        #region PERSISTER

        /// <summary>
        /// Persist all changes in the set to the database
        /// </summary>
        public void Save()
        {
            // This is the only place changes reach the database. Everything queued in the shared
            // context is submitted together, including rows left pending by earlier failed calls.
            _dbContext.SubmitChanges();
        }

        #endregion

        /// <summary>
        /// Nothing from the argument is written here; this only submits whatever changes the
        /// context is already tracking. The caller must have changed an entity loaded through this
        /// repository's context.
        /// </summary>
        public bool UpdateSetting(ProjectSetting projectSetting)
        {
            try
            {
                Save();
                return true;
            }
            catch (Exception e)
            {
                _Log.Error("InsertCategory(): An exception occured updating project setting " + projectSetting.Name, e);
                return false;
            }
        }
    }


}
