/*
 * Names the alert to clear by category, type and context, plus who cleared it; sent by
 * SystemAlerts.Clear.
 */
namespace Telsavia.Tasks.HostApi
{
    internal class SystemAlertCleared
    {
        public SystemAlertCleared()
        { }
        public string ClearedBy { get; set; }
        public SystemAlertConsts.AlertCategory CategoryId { get; set; }
        public SystemAlertConsts.AlertType TypeId { get; set; }
        public string Context { get; set; }
    }
}
