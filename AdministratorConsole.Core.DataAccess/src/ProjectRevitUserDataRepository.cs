/*
 * Manages a project's user membership rows and the per-project role rows (administrator, task
 * coordinator, read-only), each built from a membership's project and user ids. Each Set method
 * creates a new role row, and each Remove method finds the first row matching the project and
 * user. Both kinds submit directly on the shared context. Set and Remove methods log failures and
 * return false. Remove methods also return false, with an info log, when nothing matches. Insert
 * and Delete by id instead submit through Save, which logs and swallows submit errors, and they
 * catch nothing themselves.
 */
namespace AdministratorConsole.Core.DataAccess
{
    using System;
    using System.Reflection;
    using AdministratorConsole.Core.Models.DB;
    using log4net;
    using System.Linq;

    public class ProjectRevitUserDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IRevitDataContext _dbContext;

        public ProjectRevitUserDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public ProjectRevitUserDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public void Insert(ProjectRevitUser projectRevitUser)
        {
            // An exception from queueing reaches the caller, but a failed submit does not, because
            // Save logs and swallows it.
            _dbContext.ProjectRevitUsers.InsertOnSubmit(projectRevitUser);
            Save();
        }

        public void Delete(int id)
        {
            // SingleOrDefault throws if more than one row has this id, and that exception is not
            // caught here. If no row matches, nothing is queued and Save is skipped.
            var prUser = _dbContext.ProjectRevitUsers.SingleOrDefault(pru => pru.Id == id);
            if(prUser != null)
            {
                _dbContext.ProjectRevitUsers.DeleteOnSubmit(prUser);
                Save();
            }
        }

        /// <summary>
        /// Creates a new administrator row from the user's project and user ids; it does not check
        /// for an existing row first. It submits directly, so true means the row was saved, and a
        /// submit error is logged and returns false.
        /// </summary>
        public bool SetProjectAdministrator(ProjectRevitUser projectRevitUser)
        {
            try
            {
                var administrator = new ProjectAdministrator()
                {
                    ProjectId = projectRevitUser.ProjectId,
                    RevitUserId = projectRevitUser.RevitUserId
                };

                _dbContext.ProjectAdministrators.InsertOnSubmit(administrator);

                _dbContext.SubmitChanges();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Error setting project administrator: Project: {projectRevitUser.ProjectId} user: {projectRevitUser.RevitUserId}", ex);
                return false;
            }
        }

        /// <summary>
        /// Same shape as SetProjectAdministrator, adding a task coordinator row for the pair with
        /// no check for an existing one. True means the submit succeeded.
        /// </summary>
        public bool SetProjectTaskCoordinator(ProjectRevitUser projectRevitUser)
        {
            try
            {
                var ptc = new ProjectTaskCoordinator()
                {
                    ProjectId = projectRevitUser.ProjectId,
                    RevitUserId = projectRevitUser.RevitUserId
                };

                _dbContext.ProjectTaskCoordinators.InsertOnSubmit(ptc);

                _dbContext.SubmitChanges();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Error setting project View-Only User: Project: {projectRevitUser.ProjectId} user: {projectRevitUser.RevitUserId}", ex);
                return false;
            }
        }

        /// <summary>
        /// Adds a read-only row for the same project and user pair with no existence check. A
        /// submit error is logged and returns false.
        /// </summary>
        public bool SetProjectReadOnlyUser(ProjectRevitUser projectRevitUser)
        {
            try
            {
                var administrator = new ReadOnlyUser()
                {
                    ProjectId = projectRevitUser.ProjectId,
                    RevitUserId = projectRevitUser.RevitUserId
                };

                _dbContext.ReadOnlyUsers.InsertOnSubmit(administrator);

                _dbContext.SubmitChanges();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Error setting project View-Only User: Project: {projectRevitUser.ProjectId} user: {projectRevitUser.RevitUserId}", ex);
                return false;
            }
        }

        /// <summary>
        /// If several administrator rows match the pair, only the first is deleted and the rest
        /// stay.
        /// </summary>
        public bool RemoveProjectAdministrator(ProjectRevitUser projectRevitUser)
        {
            try
            {
                var admin = _dbContext.ProjectAdministrators
                    .FirstOrDefault(a => a.ProjectId == projectRevitUser.ProjectId && a.RevitUserId == projectRevitUser.RevitUserId);

                // chances are that requisite entry did not exist in the first place
                if (admin == null)
                {
                    _Log.Info($"Requested to remove Project Administrator, userId: {projectRevitUser.RevitUserId} from project: {projectRevitUser.ProjectId}  but that entry did not exist!");
                    // False here means only that nothing matched, with an info log rather than an
                    // error. Callers get the same value as for a failed submit.
                    return false;
                }

                _dbContext.ProjectAdministrators.DeleteOnSubmit(admin);

                _dbContext.SubmitChanges();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Error removing project administrator: Project: {projectRevitUser.ProjectId} user: {projectRevitUser.RevitUserId}", ex);
                return false;
            }
        }

        /// <summary>
        /// Same lookup and single-row delete as RemoveProjectAdministrator, applied to task
        /// coordinator rows.
        /// </summary>
        public bool RemoveProjectTaskCoordinator(ProjectRevitUser projectRevitUser)
        {
            try
            {
                var admin = _dbContext.ProjectTaskCoordinators
                    .FirstOrDefault(a => a.ProjectId == projectRevitUser.ProjectId && a.RevitUserId == projectRevitUser.RevitUserId);

                // chances are that requisite entry did not exist in the first place
                if (admin == null)
                {
                    _Log.Info($"Requested to remove Project Task Coordinator, userId: {projectRevitUser.RevitUserId} from project: {projectRevitUser.ProjectId}  but that entry did not exist!");
                    return false;
                }

                _dbContext.ProjectTaskCoordinators.DeleteOnSubmit(admin);

                _dbContext.SubmitChanges();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Error removing project Task Coordinator: Project: {projectRevitUser.ProjectId} user: {projectRevitUser.RevitUserId}", ex);
                return false;
            }
        }

        /// <summary>
        /// Same lookup and single-row delete, applied to read-only rows. It returns false both when
        /// nothing matches and on any error.
        /// </summary>
        public bool RemoveProjectReadOnly(ProjectRevitUser projectRevitUser)
        {
            try
            {
                var viewOnlyUser = _dbContext.ReadOnlyUsers
                    .FirstOrDefault(a => a.ProjectId == projectRevitUser.ProjectId && a.RevitUserId == projectRevitUser.RevitUserId);

                // chances are that requisite entry did not exist in the first place
                if (viewOnlyUser == null)
                {
                    _Log.Info($"Requested to remove Project ViewOnly, userId: {projectRevitUser.RevitUserId} from project: {projectRevitUser.ProjectId}  but that entry did not exist!");
                    return false;
                }

                _dbContext.ReadOnlyUsers.DeleteOnSubmit(viewOnlyUser);

                _dbContext.SubmitChanges();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Error removing project view only: Project: {projectRevitUser.ProjectId} user: {projectRevitUser.RevitUserId}", ex);
                return false;
            }
        }

        /// <summary>
        /// Looks the row up by project and user ids rather than using the passed object directly.
        /// If duplicates exist, only the first match is deleted.
        /// </summary>
        public bool RemoveProjectRevitUser(ProjectRevitUser projectRevitUser)
        {
            // Built before the try so both the not-found branch and the error branch log the same
            // ids. A null argument throws here, outside the catch.
            string logMessage = $"RemoveProjectRevitUser - with userId: {projectRevitUser.RevitUserId} and projectId: {projectRevitUser.ProjectId}";
            try
            {
                var entity = _dbContext.ProjectRevitUsers.FirstOrDefault(x => x.RevitUserId == projectRevitUser.RevitUserId && x.ProjectId == projectRevitUser.ProjectId);
                
                if(entity == null)
                {
                    _Log.Info($"{logMessage}. Entity not found.");
                    return false;
                }

                _dbContext.ProjectRevitUsers.DeleteOnSubmit(entity);
                // Submits directly instead of through Save, because Save would swallow a submit
                // failure. Here the failure reaches the catch and the method returns false.
                _dbContext.SubmitChanges();

                return true;
            }  
            catch (Exception ex)
            {
                _Log.Error($"{logMessage}. Unexpected error: {ex.Message}", ex);
                return false;
            }
        }

        /// <summary>
        /// Logs and swallows submit failures, so methods that call it are not told when their
        /// queued changes fail to save.
        /// </summary>
        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _Log.Error("Save(): An exception occured updating the databaser.", ex);
            }
        }
    }
}
