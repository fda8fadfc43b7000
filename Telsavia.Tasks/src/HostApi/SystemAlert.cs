/*
 * Carries an alert's text, author, category, type and context, and is sent as the JSON body of
 * SystemAlerts.Send.
 */
using Telsavia.Tasks.HostApi;

namespace Telsavia.Tasks.HostApi
{
    class SystemAlert
    {
        public SystemAlert()
        {
        }

        #region properties 

        public string Message { get; set; }
        public string CreatedBy { get; set; }
        public SystemAlertConsts.AlertCategory CategoryId { get; set; }
        public SystemAlertConsts.AlertType TypeId { get; set; }
        public string Context { get; set; }

        #endregion
    }
}
