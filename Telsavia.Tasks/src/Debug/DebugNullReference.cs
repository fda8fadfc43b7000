/*
 * Adds two exception types and helpers that only throw while the static
 * ProjectScanManager.DebugTest flag is on. ThrowDebugTest throws unconditionally under the flag
 * and does nothing otherwise. QualifyNotNull is an extension that passes its argument through
 * unchanged. On a null argument it throws under the flag and otherwise only logs a warning, so
 * normal runs carry on with the null value.
 */
using System;

namespace Telsavia.Tasks.Debug
{
    [Serializable]
    internal class DebugNullReferenceTesting : Exception
    {
        public DebugNullReferenceTesting() { }
        public DebugNullReferenceTesting(string nullObject)
            : base("DEBUGNULLREFERENCE: " + nullObject)
        {
        }
    }

    [Serializable]
    internal class DebugTestingException : Exception
    {
        public DebugTestingException() {}
        public DebugTestingException(string message)
            : base("DEBUGTESTINGON: " + message)
        {
        }
    }

    internal static class DebugTestingUtil
    {
        /// <summary>
        /// used for specific tests - must be turned on manually
        /// </summary>
        public static void ThrowDebugTest(string m)
        {
            // The flag is read on every call, so changing it at runtime takes effect on the next
            // check.
            if (ProjectScanManager.DebugTest)
            {
                throw new DebugTestingException(m);
            }
        }

        /// <summary>
        /// used to qualify null references during testing... will only evaluate if the main turns it on
        /// </summary>
        public static T QualifyNotNull<T>(this T objectThatShouldNotBeNull, string name = "")
        {
            // Only a null value is acted on. Non-null values are returned as given, which lets the
            // call wrap an expression inline.
            if (objectThatShouldNotBeNull == null)
            {
                if (ProjectScanManager.DebugTest)
                {
                    throw new DebugNullReferenceTesting(name);
                }
                else
                {
                    // Outside debug testing, a null is logged with the supplied name and returned,
                    // so callers must still be able to handle it.
                    _log.Warn("Unexpected Null Reference: " + name);
                }
            }
            return objectThatShouldNotBeNull;
        }
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
