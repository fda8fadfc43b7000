/*
 * Looks up, inserts and deletes the rows that make a user group an administrator of a project, all
 * through one data context. A row can be found either by the numeric project and group ids or by
 * the external ids of the related project and group. Insert and Delete submit at once through
 * Save, which rethrows any submit error. Their own catch then logs it and returns null or false.
 * Both Get overloads log failures and return null, so null means either no match or an error,
 * including more than one match, since SingleOrDefault then throws.
 */
namespace AdministratorConsole.Core.DataAccess
{
    using System;
    using System.Reflection;
    using AdministratorConsole.Core.Models.DB;
    using log4net;
    using System.Linq;


    public class ProjectAdministratorGroupDataRepository : IProjectAdministratorGroupDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;

        public ProjectAdministratorGroupDataRepository(string _databaseConnectionString)
        {
            _dbContext = new RevitDataContext(_databaseConnectionString);
            this._databaseConnectionString = _databaseConnectionString;
        }

        public ProjectAdministratorGroupDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }


        public ProjectAdministratorGroup Get(int projectId, int groupId)
        {
            try
            {
                return _dbContext.ProjectAdministratorGroups
                    .SingleOrDefault(pag => pag.ProjectId == projectId && pag.UserGroupId == groupId);
            }
            catch (Exception ex)
            {
                _Log.Error($"Get({projectId}, {groupId}): An error occured attempting to get project administrator group", ex);
                return null;
            }
        }


        /// <summary>
        /// Matches through the related Project and UserGroup rows, so it compares their ExternalId
        /// strings rather than the numeric key columns used by the other overload.
        /// </summary>
        public ProjectAdministratorGroup Get(string projectId, string groupId)
        {
            try
            {
                return _dbContext.ProjectAdministratorGroups
                    .SingleOrDefault(pag => pag.Project.ExternalId == projectId && pag.UserGroup.ExternalId == groupId);
            }
            catch (Exception ex)
            {
                _Log.Error($"Get({projectId}, {groupId}): An error occured attempting to get project administrator group", ex);
                return null;
            }
        }


        /// <summary>
        /// Returns the same instance that was passed in once the submit succeeds. If queueing or
        /// submitting fails, it returns null after logging.
        /// </summary>
        public ProjectAdministratorGroup Insert(ProjectAdministratorGroup projectAdministratorGroup)
        {
            try
            {
                _dbContext.ProjectAdministratorGroups.InsertOnSubmit(projectAdministratorGroup);
                Save();
                return projectAdministratorGroup;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An error occured attempting to insert", ex);
                return null;
            }
        }


        /// <summary>
        /// Returns true only after the delete has been submitted. Any failure, whether from
        /// queueing or from Save, is logged and returns false.
        /// </summary>
        public bool Delete(ProjectAdministratorGroup projectAdministratorGroup)
        {
            try
            {
                _dbContext.ProjectAdministratorGroups.DeleteOnSubmit(projectAdministratorGroup);
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): An error occured attempting to delete", ex);
                return false;
            }
        }

        /// <summary>
        /// Public, so a caller can submit whatever is pending on this context. Unlike Insert and
        /// Delete, it lets the failure propagate to the caller.
        /// </summary>
        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
