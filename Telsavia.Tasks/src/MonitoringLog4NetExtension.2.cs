/*
 * Extension methods on log4net's ILog that hand the message to DebugTestingUtil.ThrowDebugTest and
 * then log it, with the optional exception, at Warn, Error or Fatal; if that call throws, nothing
 * is logged.
 */
using Telsavia.Tasks.Debug;
using System;
using System.Web;

namespace Telsavia.Tasks
{
    public static class MonitoringLog4NetExtension
    {
        public static void WarnMExt(this log4net.ILog log, string message, Exception ex = null)
        {
            DebugTestingUtil.ThrowDebugTest(message);

            log.Warn(message, ex);
        }

        public static void ErrorMExt(this log4net.ILog log, string message, Exception ex = null)
        {
            DebugTestingUtil.ThrowDebugTest(message);
            log.Error(message, ex);
        }

        public static void FatalMExt(this log4net.ILog log, string message, Exception ex = null)
        {
            DebugTestingUtil.ThrowDebugTest(message);
            log.Fatal(message, ex);
        }
    }

}
