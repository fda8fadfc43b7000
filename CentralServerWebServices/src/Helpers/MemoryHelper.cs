using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Caching;

namespace CentralServerWebservices.Helpers
{
    /// <summary>
    /// Memory figures of the machine and this process, for the periodic memory log.
    /// </summary>
    public static class MemoryHelper
    {
        /// <summary>The machine's physical memory in bytes.</summary>
        public static ulong GetTotalMemory()
        {
            return new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory;
        }

        /// <summary>The physical memory this process uses, in bytes.</summary>
        public static long GetMemoryUsed()
        {
            using (Process process = Process.GetCurrentProcess())
            {
                return process.WorkingSet64;
            }
        }

        /// <summary>The share of the machine's memory this process uses, in percent.</summary>
        public static double GetProcessorMemoryConsumption()
        {
            return Math.Round(GetMemoryUsed() * 100.0 / GetTotalMemory(), 2);
        }

        /// <summary>
        /// The approximate size in bytes of a memory cache, as its own memory monitor measures it;
        /// MemoryCache does not expose it, so it is read from the monitor's private fields.
        /// </summary>
        public static long GetMemoryCacheApproximateSize(MemoryCache cache)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            object stats = typeof(MemoryCache).GetField("_stats", flags).GetValue(cache);
            object monitor = stats.GetType().GetField("_cacheMemoryMonitor", flags).GetValue(stats);
            object sizedRef = monitor.GetType().GetField("_sizedRef", flags).GetValue(monitor);
            return (long)sizedRef.GetType().GetProperty("ApproximateSize", flags | BindingFlags.Public).GetValue(sizedRef, null);
        }
    }
}
