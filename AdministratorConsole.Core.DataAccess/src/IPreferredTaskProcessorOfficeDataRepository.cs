/*
 * Declares per-project PreferredTaskProcessorOffice rows: list, insert, delete per project or per
 * office, and Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IPreferredTaskProcessorOfficeDataRepository
    {
        IList<PreferredTaskProcessorOffice> GetAll(int projectId);
        PreferredTaskProcessorOffice Insert(PreferredTaskProcessorOffice preferredTaskProcessorOffice);
        Boolean DeleteAll(int projectId);
        /// <summary>
        /// Deletes by office id across projects, while DeleteAll deletes by project.
        /// </summary>
        Boolean DeleteAllByOfficeId(int officeId);
        Boolean Save();
    }
}
