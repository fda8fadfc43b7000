/*
 * Writes each message both to the console and to a log file in the temp folder, appending one
 * entry per call.
 */
using System;
using System.IO;
using System.Text;

namespace Dalrafen.SQLUpdate
{
    internal static class Logger
    {
        /// <summary>
        /// Empty until the first call; the name then stays fixed for the rest of the process, and
        /// its tick stamp gives each run its own file.
        /// </summary>
        private static string _Filename = string.Empty;

        internal static string GetLogFile()
        {
            if (_Filename == string.Empty)
                _Filename = getFilename();

            return _Filename;
        }


        internal static void WriteLine(string msg)
        {
            if (_Filename == string.Empty)
                _Filename = getFilename();

            File.AppendAllText(_Filename, msg + Environment.NewLine);
            Console.WriteLine(msg);
        }

        internal static void WriteException(string msg, Exception ex)
        {
            if (_Filename == string.Empty)
                _Filename = getFilename();

            // The report, with one level of inner exception and the stack trace, goes through
            // WriteLine so it reaches both the file and the console.
            var sb = new StringBuilder();
            sb.AppendLine("An unexpected error occurred: "+ msg);
            sb.AppendLine("EXCEPTION DATA: " + ex.GetType().Name + ": " + ex.Message);
            if (ex.InnerException != null)
            {
                sb.AppendLine("  ===> Inner Exception: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message);
            }
            sb.AppendLine("StackTrace:");
            sb.AppendLine(ex.StackTrace);

            WriteLine(sb.ToString());
        }

        private static string getFilename()
        {
            return Path.Combine(Path.GetTempPath(), "DalrafenSQLUpdate." + DateTime.Now.Ticks + ".log");
        }
    }
}
