/*
 * Stores alerts that callers post and marks them inactive on request, using a new repository per
 * request built from the shared connection string. Both actions look up an alert by category id,
 * type id and context. Send inserts an alert only when that lookup finds nothing. Clear updates
 * the found alert in place. Clear answers 200 whether or not an alert matched, so repeating a
 * clear does no harm.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using AdministratorConsole.Core.DataAccess.Classes;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using CentralServerWebServices.Filters;
using CentralServerWebServices.Models.REST;
using log4net;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// Alerts the Dalrafen servers raise and clear (service token). An alert of the same category,
    /// type and context that is still active is not raised twice.
    /// </summary>
    [ServiceAuthenticationFilter]
    [RoutePrefix("REST/SystemAlerts")]
    public class SystemAlertsController : ApiController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [HttpPost]
        [Route("Send")]
        public HttpResponseMessage Send(SystemAlertRequest alert)
        {
            // A missing or unbindable body arrives as null and is answered with 400 before the
            // database is touched.
            if (alert == null)
            {
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "No alert was sent.");
            }
            var repository = new SystemAlertDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            // A match returns 200 instead of 201, so the caller can tell a duplicate from a new
            // alert, and nothing is inserted or logged.
            if (repository.GetAlertByTaskServerId(alert.CategoryId, alert.TypeId, alert.Context) != null)
            {
                return Request.CreateResponse(HttpStatusCode.OK);
            }
            // The alert is stored as active, and DateCreated is the server's local time, not UTC.
            repository.InsertAlert(new SystemAlert
            {
                SystemAlertCategoryId = alert.CategoryId,
                SystemAlertTypeId = alert.TypeId,
                Context = alert.Context,
                Message = alert.Message,
                CreatedBy = alert.CreatedBy,
                Active = true,
                DateCreated = DateTime.Now
            });
            _Log.Info("System alert raised by " + alert.CreatedBy + ": " + alert.Message);
            return Request.CreateResponse(HttpStatusCode.Created);
        }

        /// <summary>
        /// Clears the active alert of this category, type and context, if there is one.
        /// </summary>
        [HttpPut]
        [Route("Clear")]
        public HttpResponseMessage Clear(SystemAlertRequest cleared)
        {
            if (cleared == null)
            {
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "No alert was sent.");
            }
            var repository = new SystemAlertDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            SystemAlert alert = repository.GetAlertByTaskServerId(cleared.CategoryId, cleared.TypeId, cleared.Context);
            // Finding no alert is not an error, and the response below is still 200.
            if (alert != null)
            {
                alert.Active = false;
                // Only the clearing fields change, while the stored Message and CreatedBy stay as
                // they were inserted.
                alert.ClearedBy = cleared.ClearedBy;
                alert.DateCleared = DateTime.Now;
                repository.UpdateAlert(alert);
                _Log.Info("System alert cleared by " + cleared.ClearedBy + ": " + alert.Message);
            }
            return Request.CreateResponse(HttpStatusCode.OK);
        }
    }
}
