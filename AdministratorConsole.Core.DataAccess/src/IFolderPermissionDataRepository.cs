/*
 * Declares access to FolderPermission rows by permission id, by project, or by project and
 * relative path. Deletes are split by user, by group or global, and Save is separate.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IFolderPermissionDataRepository
    {
        FolderPermission GetFolderPermission(int permissionId);
        FolderPermission[] GetFolderPermissions(int projectId);
        /// <summary>
        /// Here the project id is a string, whereas the overload above takes an int. This overload
        /// also narrows the result by relative path.
        /// </summary>
        FolderPermission[] GetFolderPermissions(string projectId, string relativePath);
        void Insert(FolderPermission folderPermission);
        /// <summary>
        /// Changes only the relative path of the permission with this id.
        /// </summary>
        void UpdateRelativePath(int folderPermissionId, String relativePath);
        void Delete(FolderPermission folderPermission);
        /// <summary>
        /// The user and group deletes differ only in passing revitUserId or groupId. DeleteGlobal
        /// passes neither.
        /// </summary>
        void DeleteUserFolderPermission(string projectId, int revitUserId, string relativePath);
        void DeleteGroupFolderPermission(string projectId, int groupId, string relativePath);
        void DeleteGlobal(string projectId, string relativePath);
        void Save();
    }
}
