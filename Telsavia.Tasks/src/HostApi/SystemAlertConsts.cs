/*
 * Defines the alert category and type enums used by both alert payloads, with explicit numbers
 * starting at 1.
 */
namespace Telsavia.Tasks.HostApi
{
    class SystemAlertConsts
    {
        public SystemAlertConsts()
        {
        }

        #region enums

        public enum AlertCategory
        {
            HostServer = 1,
            TaskServer = 2
        }

        public enum AlertType
        {
            HostLostToken = 1,
            TaskServerLostToken = 2,
            TaskServerMissing = 3
        }

        #endregion
    }
}
