/*
 * Names who cleared an alert and which category, type and context it had; SystemAlerts.Clear sends
 * it as JSON.
 */
using Telsavia.Tasks.HostApi;

namespace Telsavia.Tasks.HostApi
{
    class SystemAlertCleared
    {
        public SystemAlertCleared()
        {
        }

        #region properties

        public string ClearedBy { get; set; }
        public SystemAlertConsts.AlertCategory CategoryId { get; set; }
        public SystemAlertConsts.AlertType TypeId { get; set; }
        public string Context { get; set; }

        #endregion
    }
}
