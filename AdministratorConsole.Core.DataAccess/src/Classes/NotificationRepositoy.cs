/*
 * Reads Notification rows through one IRevitDataContext. Single rows can be found by Id or
 * ExternalId. For an entity name, the method returns only the notifications still inside their
 * display window. Each lookup logs a query error and answers null or an empty list rather than
 * throwing. The context is disposed with the repository.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess.Classes
{
    public class NotificationRepositoy : INotificationRepositoy, IDisposable
    {
        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;
        private string _projectConnectionString;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public NotificationRepositoy(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
            // The repository builds this context from the first connection string and owns it
            // until Dispose.
            _dbContext = new RevitDataContext(_databaseConnectionString);
        }

        public NotificationRepositoy(IRevitDataContext context)
        {
            // Only the context is set here, and the repository takes ownership of it: Dispose
            // disposes it.
            _dbContext = context;
        }

        /// <summary>
        /// Get a Notification by its id.
        /// </summary>
        /// <param name="id">The id of the Notification.</param>
        /// <returns></returns>
        public Notification GetById(int id)
        {
            // The result is preset to null, so a missing row and a query error both return null.
            Notification returnObject = null;
            try
            {
                returnObject = _dbContext.Notifications.FirstOrDefault(x => x.Id == id);
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Error getting Notification by Id: {0}", id), ex);
            }

            return returnObject;
        }

        /// <summary>
        /// Get a Notification by its external Id.
        /// </summary>
        /// <param name="externalId">The external id of the Notification.</param>
        /// <returns></returns>
        public Notification GetByExternalId(Guid externalId)
        {
            // As in GetById, the result starts as null, so a missing row and an error look the
            // same.
            Notification returnObject = null;
            try
            {
                returnObject = _dbContext.Notifications.FirstOrDefault(x => x.ExternalId == externalId);
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Error getting Notification by ExternalId: {0}", externalId), ex);
            }

            return returnObject;
        }

        public List<Notification> GetByEntityName(string entityName)
        {
            // The list is preset so that an error leaves the caller with an empty list, not null.
            List<Notification> returnObject = new List<Notification>();
            try
            {
                // A row matches the entity name and both time limits. With DaysToNotify set, it
                // stays while CreatedAt plus that many days is later than now: a row created 10
                // days ago with 7 days is dropped, and with 14 days it stays 4 more days. With
                // DoNotShowAfter set, it stays until that moment, inclusive. A null limit never
                // drops the row.
                returnObject = _dbContext.Notifications.Where(x => x.EntityName == entityName && ((!x.DaysToNotify.HasValue || (x.DaysToNotify.HasValue && x.CreatedAt.AddDays(x.DaysToNotify.Value) > DateTime.UtcNow)) && (!x.DoNotShowAfter.HasValue || (x.DoNotShowAfter.HasValue && x.DoNotShowAfter.Value >= DateTime.UtcNow)))).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error("Error getting Notification by entity name: " + entityName, ex);
            }

            return returnObject;
        }

        public void Dispose()
        {
            // This disposes the context, including one passed in through the constructor.
            _dbContext.Dispose();
        }
    }
}
