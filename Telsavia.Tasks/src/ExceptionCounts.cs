/*
 * Tracks exceptions in two pieces of static state shared by every instance: a timestamped history
 * list and a sequential counter. Each call to addToExceptionList records the exception. It then
 * terminates the whole process if more than 10 entries fall within the last 10 minutes; otherwise,
 * once the counter exceeds 2, it resets the counter and runs the optional refresh callback. The
 * counter is raised only through IncrExceptionCount and cleared through ResetExceptionCount, so
 * callers must increment it themselves before adding; addToExceptionList only reads and resets it.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Telsavia.Tasks
{
    internal class ExceptionCounts
    {
        private static List<ExceptionHistoryItem> _ExceptionHistory = new List<ExceptionHistoryItem>();
        private static int _ExceptionCounter = 0;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal void AddToExceptionList(string v, Exception ex, Action refreshContext)
        {
            addToExceptionList(v, ex, refreshContext);
        }

        internal void AddToExceptionList(string v, Exception e)
        {
            addToExceptionList(v, e);
        }

        internal void IncrExceptionCount()
        {
            _ExceptionCounter++;
        }

        internal void ResetExceptionCount()
        {
            _ExceptionCounter = 0;
        }

        internal void addToExceptionList(string source, Exception ex, Action refreshContext = null)
        {
            _ExceptionHistory.Add(new ExceptionHistoryItem
            {
                Date = DateTime.Now,
                Source = source,
                TypeName = ex.GetType().Name
            });

            // Set thresholds
            var recentThreshold = new TimeSpan(0, 10, 0);
            var maxExceptions = 10;

            // Only entries strictly newer than now minus 10 minutes count: at 12:10:00 an entry
            // stamped exactly 12:00:00 is excluded.
            var recent = DateTime.Now.Subtract(recentThreshold);
            var recentExceptions = _ExceptionHistory.Where(h => h.Date > recent).ToList();
            // The entry just added is included, so the eleventh exception inside the window is the
            // one that triggers shutdown.
            if (recentExceptions.Count > maxExceptions)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var recentEx in recentExceptions)
                {
                    sb.AppendLine(recentEx.ToString());
                }
                log.Fatal(
                    "Overwhelmed! Encountered more than " + maxExceptions + " exceptions in the last " + recentThreshold +
                    Environment.NewLine + "Summary: " + Environment.NewLine + sb.ToString() +
                    Environment.NewLine + "Shutting down the application: " + Environment.CommandLine);

                // Wait a bit, but we want to exit pretty quick.
                System.Threading.Thread.Sleep(5000);

                // Provides an additional nudge to try to force a LogManager.Shutdown()
                log4net.LogManager.Shutdown();

                // Terminate the app.
                System.Environment.Exit(1);
            }

            // Check fixed list second, some exceptions aren't recoverable, like the license exception
            // which by the way usually just requires you to change it out.
            const int maxSequentialFixableExceptions = 2;
            // Strictly greater than 2: after three IncrExceptionCount calls with no reset, the
            // next add resets the counter and refreshes.
            if (_ExceptionCounter > maxSequentialFixableExceptions)
            {
                log.Error("Because of " + _ExceptionCounter + " sequential exceptions, we are resetting the DataContexts");

                // Reset the counter.
                _ExceptionCounter = 0;

                // The two-argument overload passes no callback, so the counter is still reset but
                // nothing is refreshed.
                if (refreshContext != null)
                {
                    refreshContext();
                }
            }
        }
    }

    internal class ExceptionHistoryItem
    {
        internal string Source { get; set; }
        internal DateTime Date { get; set; }
        internal string TypeName { get; set; }

        public override string ToString()
        {
            // Produces one summary line per entry in the fatal log message: local long time,
            // source, then exception type name.
            return this.Date.ToLongTimeString() + " " + this.Source + " " + this.TypeName;
        }
    }
}
