/*
 * Adds Warn, Error and Fatal extension methods on log4net's ILog. Each one first passes the
 * message to DebugTestingUtil.ThrowDebugTest, then logs it at its level with the optional
 * exception. If ThrowDebugTest throws, nothing is logged.
 */
using log4net;
using System.Diagnostics;
using System;
using Telsavia.Tasks.Debug;
using System.Data.SqlClient;

namespace Telsavia.Tasks
{
    public static class MonitoringLog4NetExtension
    {
        public static void WarnMExt(this ILog log, string message, Exception ex = null)
        {
            //must come first
            DebugTestingUtil.ThrowDebugTest(message);

            log.Warn(message, ex);

            if (Debugger.IsAttached)
            {
                //break on init
            }
        }

        public static void ErrorMExt(this ILog log, string message, Exception ex = null)
        {
            //must come first
            DebugTestingUtil.ThrowDebugTest(message);

            log.Error(message, ex);

            if (Debugger.IsAttached)
            {
                //break on init
            }
        }

        public static void FatalMExt(this ILog log, string message, Exception ex = null)
        {
            //must come first
            DebugTestingUtil.ThrowDebugTest(message);

            log.Fatal(message, ex);

            if (Debugger.IsAttached)
            {
                //break on init
            }
        }
    }
}
