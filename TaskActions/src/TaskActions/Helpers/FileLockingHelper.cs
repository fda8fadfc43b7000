/*
 * Asks the Windows Restart Manager which processes hold a given file open and reports their
 * application names. FindLockerAppName wraps FindLockerProcesses and turns an exception or an
 * empty result into a fixed placeholder string, so callers always get text. FindLockerProcesses
 * opens a session, registers the single path, and calls RmGetList with a growing buffer until it
 * succeeds. The session is ended in a finally block. WindowsRestartManager holds the P/Invoke
 * declarations and the structs and enums they marshal.
 */
using System;
using System.Runtime.InteropServices;

using System.Linq;

namespace TaskActions.Helpers
{
    public static class FileLockingHelper
    {
        /// <summary>
        /// Joins locker names with a bare comma, so lockers named A and B give "A,B". Any exception
        /// from the lookup is caught here and never reaches the caller.
        /// </summary>
        public static string FindLockerAppName(string path)
        {
            try
            {
                var lockers = FindLockerProcesses(path);
                if (lockers.Length == 0)
                    return "UNKNOWN APPLICATION (NONE FOUND)";
                return string.Join(",", lockers.Select(x => x.strAppName).ToList());
            }
            catch
            {
                return "UNKNOWN APPLICATION (QUERY EXCEPTION)";
            }
        }

        /// <summary>
        /// Throws when the session cannot start, when the path cannot be registered, or when
        /// RmGetList fails with anything other than ERROR_MORE_DATA.
        /// </summary>
        public static WindowsRestartManager.RM_PROCESS_INFO[] FindLockerProcesses(string path)
        {
            uint procInfoNeeded;
            string sessionKey = Guid.NewGuid().ToString();
            int sessionHandle;
            // Starting capacity of 10 entries. RmGetList reads it as the array size and writes
            // back how many entries it filled.
            uint procInfoCount = 10;
            if (WindowsRestartManager.RmStartSession(out sessionHandle, 0, sessionKey) != WindowsRestartManager.RmResult.ERROR_SUCCESS)
                throw new Exception("Could not begin session. Unable to determine file lockers.");
            try
            {
                string[] rgsFilenames = new string[] { path };
                if (WindowsRestartManager.RmRegisterResources(sessionHandle, (uint)rgsFilenames.Length, rgsFilenames, 0, null, 0, null) != WindowsRestartManager.RmResult.ERROR_SUCCESS)
                    throw new Exception("Could not register resource.");
                WindowsRestartManager.RmResult lastResult;
                // When the buffer is too small, RmGetList returns ERROR_MORE_DATA and sets
                // procInfoNeeded, and the next pass allocates exactly that many. For example, 12
                // lockers with capacity 10 gives ERROR_MORE_DATA, procInfoCount becomes 12, and
                // the second call succeeds.
                do
                {
                    var processInfo = new WindowsRestartManager.RM_PROCESS_INFO[procInfoCount];
                    WindowsRestartManager.RM_REBOOT_REASON lpdwRebootReasons;
                    lastResult = WindowsRestartManager.RmGetList(sessionHandle, out procInfoNeeded, ref procInfoCount, processInfo, out lpdwRebootReasons);
                    if (lastResult == WindowsRestartManager.RmResult.ERROR_SUCCESS)
                    {
                        // Trims to the reported count so callers see no unused default entries: 3
                        // lockers in a 10-slot buffer give a length of 3, and none gives an empty
                        // array.
                        Array.Resize(ref processInfo, (int)procInfoNeeded);
                        return processInfo;
                    }
                    if (lastResult != WindowsRestartManager.RmResult.ERROR_MORE_DATA)
                        throw new Exception("Could not list processes locking resource. Failed to get size of result.");
                    procInfoCount = procInfoNeeded;
                }
                while (lastResult == WindowsRestartManager.RmResult.ERROR_MORE_DATA);
            }
            finally
            {
                // Runs on success and on every throw after the session opened, so the session
                // handle is always released.
                WindowsRestartManager.RmEndSession(sessionHandle);
            }
            return new WindowsRestartManager.RM_PROCESS_INFO[0];
        }
    }

    /// <summary>
    /// P/Invoke surface for rstrtmgr.dll. The struct field order and sizes below must match the
    /// native layouts, or RmGetList fills them incorrectly.
    /// </summary>
    public class WindowsRestartManager
    {
        [Flags]
        public enum RM_APP_STATUS : int
        {
            RmStatusUnknown = 0x0,
            RmStatusRunning = 0x1,
            RmStatusStopped = 0x2,
            RmStatusStoppedOther = 0x4,
            RmStatusRestarted = 0x8,
            RmStatusErrorOnStop = 0x10,
            RmStatusErrorOnRestart = 0x20,
            RmStatusShutdownMasked = 0x40,
            RmStatusRestartMasked = 0x80
        }

        public enum RM_APP_TYPE : int
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// The name buffers are one character longer than the maximum lengths, leaving room for the
        /// terminating null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RM_PROCESS_INFO
        {
            public const int CCH_RM_MAX_APP_NAME = 255;
            public const int CCH_RM_MAX_SVC_NAME = 63;
            public const int RM_INVALID_SESSION = -1;

            public RM_UNIQUE_PROCESS Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public RM_APP_STATUS AppStatus;

            public int TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        [Flags]
        public enum RM_REBOOT_REASON : int
        {
            RmRebootReasonNone = 0,
            RmRebootReasonPermissionDenied = 1,
            RmRebootReasonSessionMismatch = 2,
            RmRebootReasonCriticalProcess = 4,
            RmRebootReasonCriticalService = 8,
            RmRebootReasonDetectedSelf = 16
        }

        public struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        public enum RmResult : int
        {
            ERROR_SUCCESS = 0,
            ERROR_SEM_TIMEOUT = 0x79,
            ERROR_BAD_ARGUMENTS = 0xA0,
            ERROR_WRITE_FAULT = 0x1D,
            ERROR_OUTOFMEMORY = 0x0E,
            ERROR_INVALID_HANDLE = 0x06,
            ERROR_MAX_SESSIONS_REACHED = 0x0159,

            ERROR_MORE_DATA = 0xEA,
            ERROR_CANCELLED = 1223
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        public static extern RmResult RmStartSession(out int pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        public static extern RmResult RmEndSession(int dwSessionHandle);

        /// <summary>
        /// pnProcInfo is in/out: it carries the array capacity on entry and the filled count on
        /// return. pnProcInfoNeeded receives the total required.
        /// </summary>
        [DllImport("rstrtmgr.dll")]
        public static extern RmResult RmGetList(int dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo, [In, Out] RM_PROCESS_INFO[] rgAffectedApps, out RM_REBOOT_REASON lpdwRebootReasons);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        public static extern RmResult RmRegisterResources(int dwSessionHandle, uint nFiles, string[] rgsFilenames, uint nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);
    }
}
