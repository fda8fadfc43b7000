/*
 * Assigns a plug-in setting to a project for one setting type, either by changing the existing
 * assignment or by adding a new one. Any failure is logged through log4net and reported as false
 * instead of being thrown.
 */
using System;
using System.Reflection;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Services
{
    public class ProjectPluginSettingService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _databaseConnectionString;

        public ProjectPluginSettingService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        /// <summary>Makes that plug-in setting the project's setting of its type; false when it could not be stored.</summary>
        public bool UpdateAssignedProjectPluginSetting(int projectId, string type, int projectPluginSettingId)
        {
            try
            {
                var repository = new AssignedProjectPluginSettingDataRepository(_databaseConnectionString);
                // The lookup key is the type and then the project id, in that order. A row that is
                // found is changed in place rather than replaced.
                var assigned = repository.Get(type, projectId);
                if (assigned == null)
                {
                    repository.Insert(new AssignedProjectPluginSetting { ProjectId = projectId, Type = type, ProjectPluginSettingId = projectPluginSettingId });
                }
                else
                {
                    assigned.ProjectPluginSettingId = projectPluginSettingId;
                }
                // One Save covers both branches. An exception anywhere in the try, from the
                // lookup, the insert or Save, is logged with the three arguments and becomes
                // false.
                repository.Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("UpdateAssignedProjectPluginSetting(" + projectId + ", " + type + ", " + projectPluginSettingId + ")", ex);
                return false;
            }
        }
    }
}
