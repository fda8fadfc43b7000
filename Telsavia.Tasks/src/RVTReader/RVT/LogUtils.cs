/*
 * Logging entry points for the reader, all with empty bodies, so every call returns without
 * recording anything.
 */
using System;

namespace RVTReader.RVT
{
    static class LogUtils
    {
        internal static void logComment(String msg)
        {
        }
        internal static void LogMessage(String msg)
        {
        }
        internal static void logException(Exception ex)
        {
        }
        
    }
}
