/*
 * Manages a group's link to a project and the project role tables for administrators, task
 * coordinators and read-only groups. Each role is a separate row keyed by ProjectId and
 * UserGroupId, both copied from the UserGroupProject passed in. Every write stages its change in
 * the shared context and calls Save, which submits and rethrows. The public methods catch that and
 * report the failure as null or false after logging.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Transactions;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public class UserGroupProjectDataRepository : IUserGroupProjectDataRepository
    {

        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;

        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The parameter shares the field's name, so the assignment needs "this." to reach the
        /// field; without it the parameter would be assigned to itself and the field would stay
        /// null.
        /// </summary>
        public UserGroupProjectDataRepository(string _databaseConnectionString)
        {
            _dbContext = new RevitDataContext(_databaseConnectionString);
            this._databaseConnectionString = _databaseConnectionString;
        }


        /// <summary>
        /// Leaves the connection string field null; only the context is set.
        /// </summary>
        public UserGroupProjectDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Both ids are external ids matched through the Project and UserGroup navigation
        /// properties. A missing pair gives null, and more than one matching row makes
        /// SingleOrDefault throw, which also gives null.
        /// </summary>
        public UserGroupProject Get(string projectId, string groupId)
        {
            try
            {
                return _dbContext.UserGroupProjects.SingleOrDefault(ugp => ugp.Project.ExternalId == projectId && ugp.UserGroup.ExternalId == groupId);
            }
            catch (Exception ex)
            {
                _Log.Error("Get(" + projectId + ", " + groupId + "): An error occured attempting to get user group project", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the inserted instance, or null when staging or submitting fails.
        /// </summary>
        public UserGroupProject Insert(UserGroupProject userGroupProject)
        {
            try
            {
                //insert
                _dbContext.UserGroupProjects.InsertOnSubmit(userGroupProject);
                Save();
                return userGroupProject;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An error occured attempting to Insert", ex);
                return null;
            }
        }

        /// <summary>
        /// True means the deletion was staged and submitted without an exception; any failure
        /// returns false after logging.
        /// </summary>
        public bool Delete(UserGroupProject userGroupProject)
        {
            try
            {
                _dbContext.UserGroupProjects.DeleteOnSubmit(userGroupProject);
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): An error occured attempting to Insert", ex);
                return false;
            }
        }


        /// <summary>
        /// Adds a ProjectAdministratorGroup row for the pair without looking for an existing one
        /// first. Returns true on a successful submit and false if staging or Save throws.
        /// </summary>
        public bool SetProjectAdministrator(UserGroupProject userGroupProject)
        {
            try
            {
                ProjectAdministratorGroup pclist = new ProjectAdministratorGroup();
                pclist.ProjectId = userGroupProject.ProjectId;
                pclist.UserGroupId = userGroupProject.UserGroupId;
                _dbContext.ProjectAdministratorGroups.InsertOnSubmit(pclist);
                Save();
                return true;

            }
            catch (Exception ex)
            {
                _Log.Error("Error setting project administrator: Project: " + userGroupProject.ProjectId.ToString() + " group: " + userGroupProject.UserGroupId.ToString(), ex);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as SetProjectAdministrator, writing to ProjectTaskCoordinatorGroups
        /// instead.
        /// </summary>
        public bool SetProjectTaskCoordinator(UserGroupProject userGroupProject)
        {
            try
            {
                ProjectTaskCoordinatorGroup pclist = new ProjectTaskCoordinatorGroup();
                pclist.ProjectId = userGroupProject.ProjectId;
                pclist.UserGroupId = userGroupProject.UserGroupId;
                _dbContext.ProjectTaskCoordinatorGroups.InsertOnSubmit(pclist);
                Save();
                return true;

            }
            catch (Exception ex)
            {
                _Log.Error("Error setting project View-Only Group: Project: " + userGroupProject.ProjectId.ToString() + " group: " + userGroupProject.UserGroupId.ToString(), ex);
                return false;
            }
        }

        /// <summary>
        /// Same pattern again for ReadOnlyUserGroups, the table RemoveProjectReadOnly deletes from.
        /// </summary>
        public bool SetProjectReadOnlyUser(UserGroupProject userGroupProject)
        {
            try
            {
                ReadOnlyUserGroup pclist = new ReadOnlyUserGroup();
                pclist.ProjectId = userGroupProject.ProjectId;
                pclist.UserGroupId = userGroupProject.UserGroupId;
                _dbContext.ReadOnlyUserGroups.InsertOnSubmit(pclist);
                Save();
                return true;

            }
            catch (Exception ex)
            {
                _Log.Error("Error setting project View-Only Group: Project: " + userGroupProject.ProjectId.ToString() + " group: " + userGroupProject.UserGroupId.ToString(), ex);
                return false;
            }
        }

        public bool RemoveProjectAdministrator(UserGroupProject userGroupProject)
        {
            try
            {


                // FirstOrDefault picks one matching row, so if the pair appears more than once
                // only the first is deleted per call.
                ProjectAdministratorGroup pclist = _dbContext.ProjectAdministratorGroups.FirstOrDefault(a => a.ProjectId == userGroupProject.ProjectId && a.UserGroupId == userGroupProject.UserGroupId);

                // A missing row returns false just as an error does, so the caller cannot tell the
                // two apart from the result. Only the log differs: Info here and Error below.
                if (pclist == null)
                {
                    _Log.Info("Requested to remove Project Administrator, groupId: " + userGroupProject.UserGroupId.ToString() + " from project: " + userGroupProject.ProjectId.ToString() + "  but that entry did not exist!");
                    return false; //cant remove what doesnt exist
                }
                // The deletion is only staged here; nothing reaches the database until Save
                // submits it.
                _dbContext.ProjectAdministratorGroups.DeleteOnSubmit(pclist);


                Save();
                return true;

            }
            catch (Exception ex)
            {
                _Log.Error("Error removing project administrator: Project: " + userGroupProject.ProjectId.ToString() + " group: " + userGroupProject.UserGroupId.ToString(), ex);
                return false;
            }
        }

        /// <summary>
        /// Mirrors RemoveProjectAdministrator for the task coordinator table: the first match is
        /// deleted, and the result is false when the row is absent or on error.
        /// </summary>
        public bool RemoveProjectTaskCoordinator(UserGroupProject userGroupProject)
        {
            try
            {


                ProjectTaskCoordinatorGroup pclist = _dbContext.ProjectTaskCoordinatorGroups.FirstOrDefault(a => a.ProjectId == userGroupProject.ProjectId && a.UserGroupId == userGroupProject.UserGroupId);

                if (pclist == null)
                {
                    _Log.Info("Requested to remove Project Task Coordinator, groupId: " + userGroupProject.UserGroupId.ToString() + " from project: " + userGroupProject.ProjectId.ToString() + "  but that entry did not exist!");
                    return false; //cant remove what doesnt exist
                }
                _dbContext.ProjectTaskCoordinatorGroups.DeleteOnSubmit(pclist);


                Save();
                return true;

            }
            catch (Exception ex)
            {
                _Log.Error("Error removing project Task Coordinator: Project: " + userGroupProject.ProjectId.ToString() + " group: " + userGroupProject.UserGroupId.ToString(), ex);
                return false;
            }
        }

        /// <summary>
        /// Mirrors the other Remove methods for ReadOnlyUserGroups.
        /// </summary>
        public bool RemoveProjectReadOnly(UserGroupProject userGroupProject)
        {
            try
            {


                ReadOnlyUserGroup pclist = _dbContext.ReadOnlyUserGroups.FirstOrDefault(a => a.ProjectId == userGroupProject.ProjectId && a.UserGroupId == userGroupProject.UserGroupId);

                if (pclist == null)
                {
                    _Log.Info("Requested to remove Project ViewOnly, groupId: " + userGroupProject.UserGroupId.ToString() + " from project: " + userGroupProject.ProjectId.ToString() + "  but that entry did not exist!");
                    return false; //cant remove what doesnt exist
                }
                _dbContext.ReadOnlyUserGroups.DeleteOnSubmit(pclist);


                Save();
                return true;

            }
            catch (Exception ex)
            {
                _Log.Error("Error removing project view only: Project: " + userGroupProject.ProjectId.ToString() + " group: " + userGroupProject.UserGroupId.ToString(), ex);
                return false;
            }
        }

        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                // Rethrows so the calling method's catch turns a failed submit into null or false.
                throw ex;
            }
        }

    }
}
