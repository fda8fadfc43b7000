using System;
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using log4net;
using System.Configuration;

using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.Debug;

namespace Telsavia.Tasks
{
	/// <summary>
	/// This class just helps keeps our date-to-milliseconds logic a bit more centralized.
	/// </summary>
	class ScheduleTimeUtils
	{
		/// <summary>
		/// For logging status updates.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Let's us know if the number of milli-seconds is getting too big.
		/// AS OF August, 2016
		/// </summary>
		/// <param name="timerName"></param>
		/// <param name="intInMilliSeconds"></param>
		/// <returns></returns>
		internal static double CheckInterval(string timerName, double intInMilliSeconds)
		{
			// Timer.Interval rejects values above int.MaxValue (2,147,483,647 ms, about 24.8
			// days), so oversized intervals are cut to MaxDaysInMs. Anything below int.MaxValue
			// passes through unchanged.
			if (intInMilliSeconds >= int.MaxValue)
			{
				_log.Warn(string.Format("Interval for Timer {0} is too large ({1}ms). Will set to the largest maximum allowed", timerName, intInMilliSeconds));
				return MaxDaysInMs;
			}

			return intInMilliSeconds;
		}

		public static string TSToNiceString(TimeSpan ts)
		{
			// The comparisons are strict, so exactly one day reports as "24.0 hours" and 36 hours
			// as "1.5 days". The seconds branch is not rounded.
			if (ts.TotalDays > 1.0)
				return ts.TotalDays.ToString("F1") + " days";

			if (ts.TotalHours > 1.0)
				return ts.TotalHours.ToString("F1") + " hours";

			if (ts.TotalMinutes > 1.0)
				return ts.TotalMinutes.ToString("F1") + " mins";

			return ts.TotalSeconds.ToString() + " seconds";
		}
		internal static double MSToMin(double ms)
		{
			return ms / (1000 * 60);
		}
		internal static double MinToMS(double min)
		{
			return min * (1000 * 60);
		}
		internal static double HourToMS(double hr)
		{
			return hr * (1000 * 60 * 60);
		}
		internal static double DayToMS(double days)
		{
			return HourToMS(days * 24);
		}
		internal static double HourToMin(double hr)
		{
			return hr * 60;
		}
		internal static double OnceADayInMin
		{
			get { return HourToMin(24); }
		}
		internal static double OnceADayInMS
		{
			get { return HourToMS(24); }
		}
		internal static double TwiceADayInMS
		{
			get { return HourToMS(12); }
		}
		internal static double MaxDaysInMs
		{
			// 24 days = 2,073,600,000 ms, just under int.MaxValue.
			get { return DayToMS(24.0); }
		}

		/// <summary>
		/// Get the number of milli-seconds to a given date-time.
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		internal static double GetMilliSecsToNextDateTime(DateTime date, string functionName = "metric summary")
		{
			DateTime now = DateTime.Now;
			// Only one day is added, so the result is positive only when date is less than a day
			// behind now. Example: at 23:00 with date 02:00 today, the target becomes 02:00
			// tomorrow, which is 3 hours or 10,800,000 ms.
			if (now > date)
			{
				date = date.AddDays(1.0);
				_log.Info("Today's date " + now.ToString() + " is too late for " + functionName + " today, set the scan for tomorrow at the correct time : " + date.ToString());
			}

			TimeSpan diff = date - now;
			// Calculate the time difference
			_log.Info("Setting the " + functionName + " time span for " + Math.Round(diff.TotalHours, 2, MidpointRounding.AwayFromZero).ToString() + " hours at " + (now + diff).ToString());
			return diff.TotalMilliseconds;
		}

		/// <summary>
		/// Track the days of the week that are acceptable for the task
		/// </summary>
		internal static bool IsTheAppropriateDayOfWeek(TaskSchedule schedule, DateTime time, Dictionary<int, string> _daysOfWeek)
		{
			// None specified..  just return that things are peachy.
			if (schedule.DaysOfWeek == null) return true;
			// The dictionary needs keys 0 (Sunday) to 6 (Saturday), or the lookup throws
			// KeyNotFoundException. Matching ignores case but not spaces, so "Mon,Tue" works and "
			// Tue" never matches. An empty string matches no day.
			string[] daysOfWeekInSchedule = schedule.DaysOfWeek.Split(',');

			// They are the ones the day of the week we're looking for.
			string daysOfWeekToday = _daysOfWeek[(int)time.DayOfWeek].ToUpper();
			foreach (string dayOfWeek in daysOfWeekInSchedule)
			{
				if (dayOfWeek.ToUpper() == daysOfWeekToday)
					return true; // It's good
			}

			_log.Info("  Task " + schedule.Name + " is scheduled only for: " + schedule.DaysOfWeek);
			return false;
		}

		/// <summary>
		/// Check the days of the month, as well.
		/// </summary>
		/// <param name="schedule"></param>
		/// <param name="time"></param>
		/// <returns></returns>
		internal static bool IsTheAppropriateDayOfMonth(TaskSchedule schedule, DateTime time)
		{
			// None specified..  just return that things are peachy.
			if (schedule.DaysOfMonth == null) return true;
			string[] daysOfMonthInSchedule = schedule.DaysOfMonth.Split(',');

			// They are the ones the day of the month.
			foreach (string dayOfMonthText in daysOfMonthInSchedule)
			{
				// int.TryParse allows surrounding spaces and skips entries that don't parse. A 31
				// matches only in months that have one.
				int dayOfMonth = -1;
				if (int.TryParse(dayOfMonthText, out dayOfMonth) && time.Day == dayOfMonth)
					return true; // It's the appropriate day.
			}

			_log.Info("  Task " + schedule.Name + " is scheduled only for: " + schedule.DaysOfMonth + " days of the month");
			return false;
		}

		internal static void SetInterval(Timer timerToSet, string timerName, double intInMilliSeconds)
		{
			// Just to make sure things are working okay on the server...
			try
			{
				// Any exception from Interval is logged and not rethrown, such as the
				// ArgumentException for a zero or negative value.
				timerToSet.Interval = CheckInterval(timerName, intInMilliSeconds);
			}
			catch (Exception ex)
			{
				_log.Warn(string.Format("Interval for Timer {0} failed to set! Details: {1}", timerName, (ex).ToString()));
			}
		}
	}
}
