/*
 * Defines data access for task server metric alerts: read one or all, insert, delete by id, and
 * save.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskServerMetricAlertDataRepository
    {
        // Reads
        TaskServerMetricAlert Get(int taskServerMetricAlertId);
        IList<TaskServerMetricAlert> GetAll();

        // CUD
        TaskServerMetricAlert Insert(TaskServerMetricAlert taskServerMetricAlert);
        bool Delete(int taskServerMetricAlertId);
        void Save();
    }
}
