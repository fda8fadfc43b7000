/*
 * Declares per-project access to AdditionalWorkingFolder rows: list, insert and delete-by-project.
 * Save is declared separately from the writes.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IAdditionalWorkingFolderDataRepository
    {
        IList<AdditionalWorkingFolder> GetAll(int projectId);
        /// <summary>
        /// Insert returns an AdditionalWorkingFolder to the caller.
        /// </summary>
        AdditionalWorkingFolder Insert(AdditionalWorkingFolder additionalWorkingFolder);
        void Delete(int projectId);
        void Save();
    }
}
