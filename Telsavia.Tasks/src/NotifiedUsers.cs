/*
 * Tracks, per user, when that user was last notified at all and when they were last notified about
 * each named model, so callers can suppress repeat notifications inside a time window. NotifiedNow
 * records the current local time in both maps, and the two HasBeen… checks read those times back
 * against a window of numHours. User and model keys are lowercased on every write and read, so
 * lookups ignore case, and user must not be null. The maps live only in this instance and hold one
 * entry per user and per user-model pair, each overwritten on the next notification.
 */
using System;
using System.Collections.Generic;

namespace Telsavia.Tasks
{
    class NotifiedUsers
    {
        /// <summary>
        /// Lowercased user name mapped to the time of that user's most recent notification of any
        /// kind.
        /// </summary>
        private Dictionary<string, DateTime> _lastNotificationTime = new Dictionary<string, DateTime>();
        /// <summary>
        /// Lowercased user name mapped to a map of lowercased model name and the time that model
        /// was last notified to that user.
        /// </summary>
        private Dictionary<string, Dictionary<string, DateTime>> _notifiedModels = new Dictionary<string, Dictionary<string, DateTime>>();

        public NotifiedUsers()
        {
        }

        /// <summary>
        /// True only when both the user-level time and the time for this model fall inside the
        /// window, so an empty or null model always gives false. Example: numHours 2 and now 10:00;
        /// a model time of 8:30 passes because it is after 8:00, while a time of exactly 8:00 fails
        /// the strict comparison.
        /// </summary>
        public bool HasBeenNotifiedInLastHours(string user, string modelNotified, int numHours)
        {
            DateTime dmin = DateTime.Now;
            DateTime now = DateTime.Now;

            bool isNotified = HasBeenNotifiedAtAllInLastHours(user, numHours);
            if (!isNotified)
            {
                return false;
            }

            Dictionary<string, DateTime> userNotifications;
            DateTime lastMsgTime;

            // Check based on input data
            if (!string.IsNullOrEmpty(modelNotified) && _notifiedModels.TryGetValue(user.ToLower(), out userNotifications) && userNotifications.TryGetValue(modelNotified.ToLower(), out lastMsgTime) && lastMsgTime > now.AddHours(-numHours))
            {
                return true;
            }

            return false;
        }

        public bool HasBeenNotifiedAtAllInLastHours(string user, int numHours)
        {
            DateTime dmin = DateTime.Now;
            DateTime now = DateTime.Now;

            if(_lastNotificationTime.TryGetValue(user.ToLower(), out dmin) && dmin > now.AddHours(-numHours))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the user's overall time on every call, but sets the per-model time only when a
        /// model name is given. The inner map is created on the user's first model notification.
        /// </summary>
        public void NotifiedNow(string user, string modelNotified)
        {
            DateTime dmin = DateTime.Now;
            DateTime now = DateTime.Now;

            if (_lastNotificationTime.TryGetValue(user.ToLower(), out dmin))
            {
                _lastNotificationTime[user.ToLower()] = DateTime.Now;
            }
            else
            {
                _lastNotificationTime.Add(user.ToLower(), DateTime.Now);
            }

            // Set Model Time
            if (!string.IsNullOrEmpty(modelNotified))
            {
                Dictionary<string, DateTime> hasBeenNotifiedTimes;
                if (_notifiedModels.TryGetValue(user.ToLower(), out hasBeenNotifiedTimes))
                {
                    DateTime modelTime;
                    if (hasBeenNotifiedTimes.TryGetValue(modelNotified.ToLower(), out modelTime))
                    {
                        hasBeenNotifiedTimes[modelNotified.ToLower()] = now;
                    }
                    else
                    {
                        hasBeenNotifiedTimes.Add(modelNotified.ToLower(), now);
                    }

                    _notifiedModels[user.ToLower()] = hasBeenNotifiedTimes;
                }
                else
                {
                    hasBeenNotifiedTimes = new Dictionary<string, DateTime>();
                    hasBeenNotifiedTimes.Add(modelNotified.ToLower(), now);

                    _notifiedModels.Add(user.ToLower(), hasBeenNotifiedTimes);
                }
            }
        }
    }
}
