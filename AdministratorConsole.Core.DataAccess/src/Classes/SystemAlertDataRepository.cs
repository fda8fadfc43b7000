/*
 * Reads and writes system alert rows through one data context. Queries filter the SystemAlerts
 * table by id, by the Active flag, category and type, and optionally by Context. Inserts and
 * updates call SubmitChanges at once. UpdateAlert relies on the context tracking the entity that
 * GetAlertById returns, so that SubmitChanges writes the fields copied onto it. Write failures are
 * logged and swallowed, so callers get no exception and no return value that shows a write failed.
 */
using AdministratorConsole.Core.DataAccess.Interfaces;
using AdministratorConsole.Core.DataAccess.Queries;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess.Classes
{
    /// <summary>
    /// Repository for the system alerts raised for administrators and task servers.
    /// </summary>
    public class SystemAlertDataRepository : ISystemAlertDataRepository
    {
        /// <summary>
        /// One logger per class, named after the declaring type.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every query and write uses this context. Only the constructors assign it.
        /// </summary>
        private IRevitDataContext _dbContext;

        public SystemAlertDataRepository(string databaseConnectionString)
        {
            // Creates a RevitDataContext from the connection string for this repository alone.
            _dbContext = new RevitDataContext(databaseConnectionString);
        }

        public SystemAlertDataRepository(IRevitDataContext context)
        {
            // Uses the caller's context as given, so other repositories or a test double can share
            // it. No null check is made here.
            _dbContext = context;
        }

        /// <summary>
        /// Active alerts that are not hidden, newest first.
        /// </summary>
        public List<SystemAlertQueryItem> GetActiveAlerts()
        {
            // Builds SystemAlertQueryItem inside the query, so each item carries only these five
            // fields. SystemAlertTypeId, Hide, DateCleared and ClearedBy are left out.
            return _dbContext.SystemAlerts.Where(a => a.Active && !a.Hide).OrderByDescending(a => a.DateCreated)
                .Select(a => new SystemAlertQueryItem { Id = a.Id, SystemAlertCategoryId = a.SystemAlertCategoryId, Context = a.Context, Message = a.Message, DateCreated = a.DateCreated })
                .ToList();
        }

        public SystemAlert GetAlertById(int id)
        {
            // Returns null when no row has the id. It matches regardless of Active or Hide.
            return _dbContext.SystemAlerts.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// The active alert of this category and type.
        /// </summary>
        public SystemAlert GetAlert(int SystemAlertCategoryId, int SystemAlertTypeId)
        {
            // Unlike GetActiveAlerts, this also matches hidden alerts. If several active rows
            // share the category and type, FirstOrDefault picks one with no ordering applied.
            return _dbContext.SystemAlerts.FirstOrDefault(a => a.Active && a.SystemAlertCategoryId == SystemAlertCategoryId && a.SystemAlertTypeId == SystemAlertTypeId);
        }

        /// <summary>
        /// The active alert of this category and type raised for one task server, whose id is the
        /// alert's Context.
        /// </summary>
        public SystemAlert GetAlertByTaskServerId(int SystemAlertCategoryId, int SystemAlertTypeId, string TaskProcessorId)
        {
            // Same match as GetAlert plus an exact Context comparison, so active alerts of the
            // same category and type raised for other servers are ignored.
            return _dbContext.SystemAlerts.FirstOrDefault(a => a.Active && a.SystemAlertCategoryId == SystemAlertCategoryId && a.SystemAlertTypeId == SystemAlertTypeId && a.Context == TaskProcessorId);
        }

        public void InsertAlert(SystemAlert entity)
        {
            // Any exception, from the add or from the submit, is logged and not rethrown.
            try
            {
                _dbContext.SystemAlerts.InsertOnSubmit(entity);
                // Submits immediately, so no separate save is needed. Any other pending changes on
                // the shared context are submitted too.
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _logger.Error("InsertAlert(): Error inserting system alert", ex);
            }
        }

        /// <summary>
        /// Copies message, state and clearing details onto the stored alert.
        /// </summary>
        public void UpdateAlert(SystemAlert alert)
        {
            try
            {
                // Loads the stored row by id. The passed object is never attached, so only the
                // fields copied below change.
                SystemAlert stored = GetAlertById(alert.Id);
                if (stored == null)
                {
                    _logger.Warn($"UpdateAlert(alert) - The system alert with id {alert.Id} was not found.");
                    // A missing id is logged as a warning, and nothing is written.
                    return;
                }
                // Five fields are copied. The stored row's category, type, Context and DateCreated
                // stay as they were.
                stored.Message = alert.Message;
                stored.Active = alert.Active;
                stored.Hide = alert.Hide;
                stored.DateCleared = alert.DateCleared;
                stored.ClearedBy = alert.ClearedBy;
                // Persists the copied fields together with any other pending changes on the shared
                // context.
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _logger.Error("UpdateAlert(): Error updating system alert", ex);
            }
        }

        /// <summary>
        /// Returns every alert type row, unfiltered.
        /// </summary>
        public List<SystemAlertType> AlertTypes()
        {
            return _dbContext.SystemAlertTypes.ToList();
        }
    }
}
