/*
 * Declares lookups of Notification rows by int id, by Guid external id or by entity name.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface INotificationRepositoy
    {
        Notification GetById(int id);
        Notification GetByExternalId(Guid externalId);
        List<Notification> GetByEntityName(string entityName);
        /// <summary>
        /// The interface does not extend IDisposable, so callers must call Dispose explicitly, and
        /// a using block on this interface type will not compile.
        /// </summary>
        void Dispose();
    }
}

