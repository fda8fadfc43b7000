/*
 * Holds an alert's message, author, category, type and context, sent as the JSON body by
 * SystemAlerts.Send.
 */
namespace Telsavia.Tasks.HostApi
{
    internal class SystemAlert
    {
        public SystemAlert()
        { }

        public string Message { get; set; }
        public string CreatedBy { get; set; }
        public SystemAlertConsts.AlertCategory CategoryId { get; set; }
        public SystemAlertConsts.AlertType TypeId { get; set; }
        public string Context { get; set; }
    }
}
