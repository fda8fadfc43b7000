/*
 * Numeric codes for the alert categories and types used by SystemAlert and SystemAlertCleared,
 * each with an explicit value starting at 1.
 */
namespace Telsavia.Tasks.HostApi
{
    internal class SystemAlertConsts
    {
        public SystemAlertConsts()
        { }

        public enum AlertCategory
        {
            HostServer = 1,
            TaskServer = 2,
        }


        public enum AlertType
        {
            HostLostToken = 1,
            TaskServerLostToken = 2,
            TaskServerMissing = 3
        }


    }
}
