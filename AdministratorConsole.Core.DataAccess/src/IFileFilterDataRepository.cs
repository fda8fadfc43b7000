/*
 * Declares access to FileFilter rows. Both the project id and the filter id are passed as strings.
 */
using System;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IFileFilterDataRepository
    {
        FileFilter GetFileFilter(string projectId, string fileFilterId);
        FileFilter[] GetAllFileFilters(string projectId);
        void Insert(FileFilter fileFilter);
        /// <summary>
        /// DeleteAllEasyFilters takes only the project id. Delete also takes a single filter id.
        /// </summary>
        void DeleteAllEasyFilters(string projectId);
        void Delete(string projectId, string fileFilterId);
        void Save();
    }
}
