using AdministratorConsole.Core.Models.DB;
using System;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for folder permission rows; each method catches and logs its own failures so
    /// callers see null, an empty array or no effect rather than an exception.
    /// </summary>
    public class FolderPermissionDataRepository : IFolderPermissionDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        private string databaseConnectionString;

        /// <summary>
        /// Only this constructor records the connection string; when a context is passed in,
        /// databaseConnectionString stays null.
        /// </summary>
        public FolderPermissionDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            this.databaseConnectionString = databaseConnectionString;
        }

        public FolderPermissionDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }


        public FolderPermission GetFolderPermission(int permissionId)
        {
            try
            {
                // FirstOrDefault yields null when no permission has this id.
                return _dbContext.FolderPermissions.FirstOrDefault(fp => fp.Id == permissionId);
            }
            catch (Exception ex)
            {
                _Log.Error("GetFolderPermission(" + permissionId + "): An exception occured retrieving folder permission.", ex);
                return null;
            }
        }

        public FolderPermission[] GetFolderPermissions(int projectId)
        {
            try
            {
                return _dbContext.FolderPermissions.Where(fp => fp.ProjectId == projectId).ToArray();
            }
            catch (Exception ex)
            {
                _Log.Error("GetFolderPermissions(" + projectId + "): An exception occured retrieving folder permissions.", ex);
                return new FolderPermission[] { };
            }
        }

        /// <summary>
        /// projectId here is the project's ExternalId, not the numeric key used by the int
        /// overload.
        /// </summary>
        public FolderPermission[] GetFolderPermissions(string projectId, string relativePath)
        {
            Project project = null;

            try
            {
                project = _dbContext.Projects.FirstOrDefault(p => p.ExternalId == projectId);
            }
            catch (Exception ex)
            {
                _Log.Error("GetFolderPermissions(" + projectId + "): An exception occured retrieving folder permissions project.", ex);
                return new FolderPermission[] { };
            }


            // An unknown external project id gives an empty array and an Info log, so callers
            // cannot tell it apart from a project with no permissions at that path.
            if (project != null)
            {
                try
                {
                    // Paths match after trimming and lower-casing both sides, so " Plans/A " and
                    // "plans/a" select the same rows.
                    return _dbContext.FolderPermissions.Where(fp => fp.ProjectId == project.Id && 
                        fp.RelativePath.Trim().ToLower() == relativePath.Trim().ToLower()).ToArray();
                }
                catch (Exception ex)
                {
                    _Log.Error("GetFolderPermissions(" + relativePath + "): An exception occured retrieving folder permissions.", ex);
                    return new FolderPermission[] { };
                }
            }
            else
            {
                _Log.Info("GetFolderPermissions(" + projectId + "): Unable to retrieve folder permissions project.");
                return new FolderPermission[] { };
            }
        }

        /// <summary>
        /// Any failure, including one from Save, is logged and swallowed; the caller gets no signal
        /// that the row was not stored.
        /// </summary>
        public void Insert(FolderPermission folderPermission)
        {
            try
            {
                _dbContext.FolderPermissions.InsertOnSubmit(folderPermission);
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): Error inserting folder permession", ex);
            }
        }

        /// <summary>
        /// A missing id is silently ignored; nothing is logged and nothing is saved.
        /// </summary>
        public void UpdateRelativePath(int folderPermissionId, String relativePath)
        {
            FolderPermission folderPermission = null;

            try
            {
                folderPermission = _dbContext.FolderPermissions.FirstOrDefault(fp => fp.Id == folderPermissionId);
            }
            catch (Exception ex)
            {
                _Log.Error("UpdateFolderPermission(" + folderPermissionId + ", " + relativePath + "): Error retrieving folder permession", ex);
                return;
            }

            if (folderPermission != null)
            {
                try
                {
                    // The new path is stored as given, without trimming, although lookups compare
                    // trimmed, lower-cased values.
                    folderPermission.RelativePath = relativePath;
                    Save();
                }
                catch (Exception ex)
                {
                    _Log.Error("UpdateFolderPermission(" + folderPermissionId + ", " + relativePath + "): Error updating folder permession", ex);
                }
            }
        }


        public void Delete(FolderPermission folderPermission)
        {
            try
            {
                _dbContext.FolderPermissions.DeleteOnSubmit(folderPermission);
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): Error deleting folder permession", ex);
            }
        }

        /// <summary>
        /// Removes every permission for this user on the path within the project, so duplicates are
        /// removed together; no match still calls Save with nothing pending.
        /// </summary>
        public void DeleteUserFolderPermission(string projectId, int revitUserId, string relativePath)
        {
            try
            {
                // ToArray materialises the matches before DeleteOnSubmit is called on the same
                // table.
                foreach (FolderPermission folderPermission in _dbContext.FolderPermissions.Where(fp => fp.Project.ExternalId == projectId && fp.RevitUserId == revitUserId && fp.RelativePath.Trim().ToLower() == relativePath.Trim().ToLower()).ToArray())
                    _dbContext.FolderPermissions.DeleteOnSubmit(folderPermission);

                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("DeleteUserFolderPermission(" + projectId + ", " + revitUserId + ", " + relativePath + "): An exception occured retrieving folder permissions.", ex);
            }
        }

        /// <summary>
        /// Same matching rules as the user variant, keyed on GroupId instead of RevitUserId.
        /// </summary>
        public void DeleteGroupFolderPermission(string projectId, int groupId, string relativePath)
        {
            try
            {
                foreach (FolderPermission folderPermission in _dbContext.FolderPermissions.Where(fp => fp.Project.ExternalId == projectId && fp.GroupId == groupId 
                        && fp.RelativePath.Trim().ToLower() == relativePath.Trim().ToLower()).ToArray())
                    _dbContext.FolderPermissions.DeleteOnSubmit(folderPermission);

                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("DeleteGroupFolderPermission(" + projectId + ", " + groupId + ", " + relativePath + "): An exception occured retrieving folder permissions.", ex);
            }
        }

        /// <summary>
        /// Removes only the everyone-level rows: those with neither a group nor a user set, leaving
        /// user and group permissions on the path in place.
        /// </summary>
        public void DeleteGlobal(string projectId, string relativePath)
        {
            try
            {
                foreach (FolderPermission folderPermission in _dbContext.FolderPermissions.Where(fp => fp.Project.ExternalId == projectId &&
                        fp.RelativePath.Trim().ToLower() == relativePath.Trim().ToLower() && !fp.GroupId.HasValue && !fp.RevitUserId.HasValue).ToArray())
                    _dbContext.FolderPermissions.DeleteOnSubmit(folderPermission);

                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("GetFolderPermissions(" + projectId + ", " + relativePath + "): An exception occured retrieving folder permissions.", ex);
            }
        }

        /// <summary>
        /// Unlike the other methods, Save lets SubmitChanges failures reach the caller; the callers
        /// here then catch and log them.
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
