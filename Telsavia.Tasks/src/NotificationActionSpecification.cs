namespace Telsavia.Tasks {
    using System;

    /// <summary>
    /// Class storing specifications for notification say the count of notifications sent. 
    /// Capped to a maximum number of notifications to send. And only notify every x minutes.
    /// </summary>
    internal class NotificationActionSpecification
    {
        public int ActionCount { get; internal set; } = 0;
        /// <summary>
        /// The first interval counts from when this object was created.
        /// </summary>
        public DateTime LastAction { get; internal set; } = DateTime.Now;
        /// <summary>
        /// -1 means no cap, and MaxNotReached then returns true.
        /// </summary>
        public int MaxActionCount { get; set; } = -1;
        public double IntervalInMinutes { get; internal set; } = ScheduleTimeUtils.OnceADayInMin;

        /// <summary>
        /// Records one send and restarts the interval.
        /// </summary>
        internal void ResetDate(){
            ActionCount++;
            LastAction = DateTime.Now;
        }

        internal bool MaxNotReached(){
            if (MaxActionCount == -1) return true;                 // Always send
            if (ActionCount < MaxActionCount) return true;

            return false;
        }
    }
}
