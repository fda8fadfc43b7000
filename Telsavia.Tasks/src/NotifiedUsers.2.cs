/*
 * Keeps an in-memory record of when each user was last notified, both overall and per model, so
 * callers can hold back repeat notifications within a window of hours. NotifiedNow records a
 * notification, and the two HasBeen queries read those times back. User and model keys are
 * lowercased on every read and write, so matching ignores case. Nothing is persisted or expired.
 */
using System;
using System.Collections.Generic;

namespace Telsavia.Tasks
{
    internal class NotifiedUsers
    {
        /// <summary>
        /// Keyed by lowercased user, this holds the time of that user's latest notification of any
        /// kind, including ones sent with no model.
        /// </summary>
        Dictionary<string, DateTime> _lastNotificationTime = new Dictionary<string, DateTime>();
        /// <summary>
        /// Maps each lowercased user to a map of lowercased model name to the time that model was
        /// last notified to that user.
        /// </summary>
        Dictionary<string, Dictionary<string, DateTime>> _notifiedModels = new Dictionary<string, Dictionary<string, DateTime>>();

        public NotifiedUsers()
        {
        }

        /// <summary>
        /// Returns true only if the user had some notification inside the window and this
        /// particular model was notified inside it; a null or empty model always gives false. For
        /// example, numHours 2 at 14:00 gives a cutoff of 12:00, so an entry at 12:30 counts and
        /// one at exactly 12:00 does not, because the comparison is strict.
        /// </summary>
        public bool HasBeenNotifiedInLastHours(string user, string modelNotified, int numHours)
        {
            DateTime lastTime = DateTime.Now;
            DateTime now = DateTime.Now;

            if (!HasBeenNotifiedAtAllInLastHours(user, numHours)) { return false; }

            Dictionary<string, DateTime> notificationTimes;
            DateTime userTime;

            if (!String.IsNullOrEmpty(modelNotified) && _notifiedModels.TryGetValue(user.ToLower(), out notificationTimes) &&
                notificationTimes.TryGetValue(modelNotified.ToLower(), out userTime) && userTime > now.AddHours(-1 * numHours))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks only the per-user time against the cutoff of now minus numHours, and an unknown
        /// user gives false. The user must not be null, because it is lowercased first.
        /// </summary>
        public bool HasBeenNotifiedAtAllInLastHours(string user, int numHours)
        {
            DateTime lastTime = DateTime.Now;
            DateTime now = DateTime.Now;

            if (_lastNotificationTime.TryGetValue(user.ToLower(), out lastTime) && 
                lastTime > now.AddHours(-1 * numHours))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stamps the user's overall time unconditionally, then stamps the per-model time when a
        /// model is given, creating the inner map on the user's first model.
        /// </summary>
        public void NotifiedNow(string user, string modelNotified)
        {
            DateTime lastTime = DateTime.Now;
            DateTime now = DateTime.Now;

            if (_lastNotificationTime.TryGetValue(user.ToLower(), out lastTime))
            {
                _lastNotificationTime[user.ToLower()] = DateTime.Now;
            }
            else
            {
                _lastNotificationTime.Add(user.ToLower(), DateTime.Now);
            }

            // An empty model still counts toward HasBeenNotifiedAtAllInLastHours but leaves the
            // per-model map untouched.
            if (!String.IsNullOrEmpty(modelNotified))
            {
                Dictionary<string, DateTime> notificationTimes;
                if (_notifiedModels.TryGetValue(user.ToLower(), out notificationTimes))
                {
                    DateTime userTime;
                    if (notificationTimes.TryGetValue(modelNotified.ToLower(), out userTime))
                    {
                        notificationTimes[modelNotified.ToLower()] = now;
                    }
                    else
                    {
                        notificationTimes.Add(modelNotified.ToLower(), now);
                    }

                    _notifiedModels[user.ToLower()] = notificationTimes;
                }
                else
                {
                    notificationTimes = new Dictionary<string, DateTime> { { modelNotified.ToLower(), now } };
                    _notifiedModels.Add(user.ToLower(), notificationTimes);
                }
            }
        }
    }
}
