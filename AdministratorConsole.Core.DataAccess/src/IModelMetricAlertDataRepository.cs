/*
 * Declares access to ModelMetricAlert rows: list all, get by id, insert, delete and a separate
 * Save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IModelMetricAlertDataRepository
    {
        IList<ModelMetricAlert> GetAll();
        ModelMetricAlert Get(int modelMetricAlertId);
        ModelMetricAlert Insert(ModelMetricAlert modelMetricAlert);
        /// <summary>
        /// Delete returns bool. Insert returns the entity.
        /// </summary>
        bool Delete(int modelMetricAlertId);
        void Save();
    }
}
