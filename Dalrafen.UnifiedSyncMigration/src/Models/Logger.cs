/*
 * Writes messages to the console and to a per-run log file in the temp folder. The file name is
 * chosen once, on the first WriteLine, and kept in static fields. After that, every call appends
 * to the same file. WriteException formats an exception and routes it through WriteLine.
 */
using System;
using System.IO;
using System.Text;

namespace Dalrafen.UnifiedSyncMigration.Models
{
    static class Logger
    {
        internal static string logfile;
        internal static bool _firsttime = true;

        internal static void WriteLine(string msg, ConsoleColor consoleColor = ConsoleColor.Gray)
        {
            if (_firsttime == true)
            {
                // The name is the entry assembly name without dots plus the current ticks, e.g.
                // "My.App" becomes "MyApp638000000000000000.log". If there is no entry assembly,
                // the null chain leaves only the ticks.
                logfile = Path.Combine(Path.GetTempPath(), System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name.Replace(".", "") + DateTime.Now.Ticks.ToString() + ".log");

                //After initializing the log file
                _firsttime = false;
            }

            Console.ForegroundColor = consoleColor;
            Console.WriteLine(msg);
            Console.ResetColor();
            File.AppendAllText(logfile, msg + Environment.NewLine);
        }


        /// <summary>
        /// Includes only the first level of inner exception, then the stack trace, and writes
        /// everything in gray.
        /// </summary>
        internal static void WriteException(string msg, Exception ex)
        {
            StringBuilder writer = new StringBuilder();
            writer.AppendLine("An unexpected error occurred: " + msg);
            writer.AppendLine("EXCEPTION DATA: " + ex.GetType().Name + ": " + ex.Message);
            if (ex.InnerException != null)
                writer.AppendLine("  ===> Inner Exception: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message);
            writer.AppendLine("StackTrace:");
            writer.AppendLine(ex.StackTrace);
            WriteLine(writer.ToString(), ConsoleColor.Gray);
        }

    }
}
