using System;

namespace RVTReader.RVT
{
    internal static class LogUtils
    {
        /// <summary>
        /// All three methods are empty, so anything sent here is discarded.
        /// </summary>
        internal static void logComment(string msg)
        {
            // do nothing for now
        }
        internal static void LogMessage(string msg)
        {
            // do nothing for now
        }
        internal static void logException(Exception ex)
        {
            // do nothing for now
        }
    }
}
