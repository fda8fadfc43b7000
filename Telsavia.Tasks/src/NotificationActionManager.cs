namespace Telsavia.Tasks {
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;
    using log4net;

    /// <summary>
    /// Class managing whether or not a notification should be sent. 
    /// It keeps track of the last date a notification was sent and the count of notifications sent.
    /// It will return false until the interval has passed. 
    /// Once the interval has passed it will return true and the count of notifications sent will be incremented.
    /// If the count of notifications sent is equal to or greater than the max notifications to send it will return false until
    /// the notification type's settings for max and interval are reset.
    /// </summary>
    internal class NotificationActionManager
    {
        /// <summary>
        /// Maps each action identifier to its specification. ShouldPerformNotification changes
        /// these objects in place.
        /// </summary>
        private readonly ConcurrentDictionary<string, NotificationActionSpecification> actionHistory;
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public NotificationActionManager(){
            actionHistory = new ConcurrentDictionary<string, NotificationActionSpecification>();
        }

        public enum NotificationType
        {
            AutoAdjustedWorkingFolderProjects
        }

        /// <summary>
        /// Replaces any existing entry, so the count and last-send time become whatever the given
        /// specification holds.
        /// </summary>
        public void AddCustomNotificationAction(string actionIdentifier, NotificationActionSpecification notificationActionSpecsIn){
            actionHistory[actionIdentifier] = notificationActionSpecsIn;
        }

        /// <summary>
        /// The first call for an identifier stores the defaults and returns true without raising
        /// ActionCount. With MaxActionCount 2, calls spaced at least one interval apart return
        /// true, true, true, then false.
        /// </summary>
        public bool ShouldPerformNotification(
            string actionIdentifier,
            NotificationActionSpecification notificationActionSpecsDefaults){
            NotificationActionSpecification notificationActionSpecifications;
            if (actionHistory.TryGetValue(
                actionIdentifier,
                out notificationActionSpecifications)){
                // Both the wait and the cap must pass. If either fails, the entry is left
                // unchanged.
                if ((DateTime.Now - notificationActionSpecifications.LastAction).TotalMinutes >=
                    notificationActionSpecifications.IntervalInMinutes &&
                    notificationActionSpecifications.MaxNotReached()){
                    notificationActionSpecifications.ResetDate();
                    _log.Info(string.Format("Notification {0} sent {1} times. Max is {2}", actionIdentifier,
                        notificationActionSpecifications.ActionCount, notificationActionSpecifications.MaxActionCount));
                    actionHistory[actionIdentifier] = notificationActionSpecifications;
                    return true;
                }

                return false;
            }

            // The defaults object is stored by reference, so a caller reusing one instance shares
            // its count across identifiers.
            actionHistory[actionIdentifier] = notificationActionSpecsDefaults;
            return true;
        }
    }
}
