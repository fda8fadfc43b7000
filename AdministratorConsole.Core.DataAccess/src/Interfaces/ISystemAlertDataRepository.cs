/*
 * Defines access to system alerts: active alerts, lookups by id or by category and type, insert,
 * update, and alert types.
 */
using System.Collections.Generic;    
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.DataAccess.Queries;

namespace AdministratorConsole.Core.DataAccess.Interfaces
{
    public interface ISystemAlertDataRepository
    {
        /// <summary>
        /// Returns SystemAlertQueryItem rows from the Queries namespace, not SystemAlert entities.
        /// </summary>
        List<SystemAlertQueryItem> GetActiveAlerts();

        SystemAlert GetAlertById(int id);

        SystemAlert GetAlert(int SystemAlertCategoryId, int SystemAlertTypeId);

        /// <summary>
        /// The category and type ids are ints, but the task processor id is a string.
        /// </summary>
        SystemAlert GetAlertByTaskServerId(int SystemAlertCategoryId, int SystemAlertTypeId, string TaskProcessorId);

        /// <summary>
        /// Insert and update return nothing.
        /// </summary>
        void InsertAlert(SystemAlert entity);

        void UpdateAlert(SystemAlert alert);

        List<SystemAlertType> AlertTypes();

    }
}
