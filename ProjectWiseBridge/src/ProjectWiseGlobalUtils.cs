/*
 * Lists the datasource names a server offers through the ProjectWise API, and exposes a
 * pass-through that clears active sessions. Every listing method calls aaApi_Initialize first and
 * returns names in the order the API gives them. GetDatasourcesOnServer and its Logging variant
 * read names from a datasource data buffer that they free afterwards. The two Static variants read
 * names by index from the list selected by aaApi_SelectDatasourcesByServer2. The Logging variants
 * report progress and errors through an optional callback, and every variant except
 * GetDatasourcesOnServerStatic catches exceptions and returns whatever names it has gathered.
 */
using System;
using System.Collections.Generic;

namespace ProjectWiseBridge
{
    public static class ProjectWiseGlobalUtils
    {
        public static void ClearAllActiveSessions()
        {
            ProjectWiseAPI.ClearAllActiveSessions();
        }

        /// <summary>
        /// A zero handle from the first query gets one identical retry; if the buffer is still zero
        /// or a read throws, the caller gets an empty or partial list with no error passed on.
        /// </summary>
        public static List<string> GetDatasourcesOnServer(string server)
        {
            List<string> retVal = new List<string>();

            ProjectWiseAPI.aaApi_Initialize(0);

            var buffer = ProjectWiseAPI.aaApi_SelectDataSourceDataBufferByServer2(0, server, 0);
            if (buffer == IntPtr.Zero)
            {
                buffer = ProjectWiseAPI.aaApi_SelectDataSourceDataBufferByServer2(0, server, 0);
            }
            try
            {
                if (buffer != IntPtr.Zero)
                {
                    int count = ProjectWiseAPI.aaApi_DmsDataBufferGetCount(buffer);

                    for (int i = 0; i < count; i++)
                    {
                        // Property 3 of row i is the name, per the inline comment; rows run from 0
                        // to count - 1.
                        string name = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(buffer, 3, i);//API_String_Name
                        retVal.Add(name);
                    }
                }
                else
                {
                    int id = ProjectWiseAPI.aaApi_GetLastErrorId();
                    string message = ProjectWiseAPI.aaApi_GetLastErrorMessage();
                }
            }
            catch (Exception e)
            {
                int id = ProjectWiseAPI.aaApi_GetLastErrorId();
                string message = ProjectWiseAPI.aaApi_GetLastErrorMessage();
            }
            finally
            {
                // Runs on every path, including when buffer is still IntPtr.Zero after both
                // attempts.
                ProjectWiseAPI.aaApi_DmsDataBufferFree(buffer);
            }


            return retVal;
        }

        /// <summary>
        /// Same flow as GetDatasourcesOnServer, but progress, each name and any error id and
        /// message go to log; log may be null because every call uses ?.Invoke.
        /// </summary>
        public static List<string> GetDatasourcesOnServerLogging(string server, Action<string> log)
        {
            List<string> retVal = new List<string>();

            ProjectWiseAPI.aaApi_Initialize(0);

            IntPtr buffer = ProjectWiseAPI.aaApi_SelectDataSourceDataBufferByServer2(0, server, 0);

            // Retry once if first attempt returned a null buffer
            if (buffer == IntPtr.Zero)
            {
                buffer = ProjectWiseAPI.aaApi_SelectDataSourceDataBufferByServer2(0, server, 0);
            }

            try
            {
                if (buffer != IntPtr.Zero)
                {
                    log?.Invoke($"Successfully queried datasources on server: {server}");

                    int count = ProjectWiseAPI.aaApi_DmsDataBufferGetCount(buffer);
                    log?.Invoke($"Found {count} datasources");

                    for (int i = 0; i < count; i++)
                    {
                        string name = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(buffer, 3, i); // API_String_Name
                        retVal.Add(name);
                        log?.Invoke($"Found datasource: {name}");
                    }
                }
                else
                {
                    int id = ProjectWiseAPI.aaApi_GetLastErrorId();
                    string message = ProjectWiseAPI.aaApi_GetLastErrorMessage();
                    log?.Invoke($"Unable to get datasources error: {message} {id}");
                }
            }
            catch (Exception e)
            {
                int id = ProjectWiseAPI.aaApi_GetLastErrorId();
                string message = ProjectWiseAPI.aaApi_GetLastErrorMessage();
                log?.Invoke($"Exceptoin: Unable to get datasources error: {message} {id} - {e.GetType()} : {e.Message}");
            }
            finally
            {
                ProjectWiseAPI.aaApi_DmsDataBufferFree(buffer);
            }

            return retVal;
        }

        /// <summary>
        /// aaApi_SelectDatasourcesByServer2 returns a count rather than a buffer, and names are
        /// then fetched by index, so there is nothing to free here. A count of zero takes the same
        /// error branch as a failed query and logs the API's last error id and message.
        /// </summary>
        public static List<string> GetDatasourcesOnServerLoggingStatic(string server, Action<string> log)
        {
            List<string> retVal = new List<string>();

            ProjectWiseAPI.aaApi_Initialize(0);

            try
            {
                int count = ProjectWiseAPI.aaApi_SelectDatasourcesByServer2(0, server, 0);
                if (count > 0)
                {
                    log?.Invoke($"Successfully queried datasources on server (static): {server}");
                    log?.Invoke($"Found {count} datasources");

                    for (int i = 0; i < count; i++)
                    {
                        string name = ProjectWiseAPI.aaApi_GetDatasourceName(i);
                        retVal.Add(name);
                        log?.Invoke($"Found datasource: {name}");
                    }
                }
                else
                {
                    int id = ProjectWiseAPI.aaApi_GetLastErrorId();
                    string message = ProjectWiseAPI.aaApi_GetLastErrorMessage();
                    log?.Invoke($"Unable to get datasources error: {message} {id}");
                }
            }
            catch (Exception e)
            {
                int id = ProjectWiseAPI.aaApi_GetLastErrorId();
                string message = ProjectWiseAPI.aaApi_GetLastErrorMessage();
                log?.Invoke($"Exception: Unable to get datasources error: {message} {id} - {e.GetType()} : {e.Message}");
            }

            return retVal;
        }

        /// <summary>
        /// Unlogged form of GetDatasourcesOnServerLoggingStatic without a try block, so an
        /// exception from the API reaches the caller; a count of zero or less gives an empty list.
        /// </summary>
        public static List<string> GetDatasourcesOnServerStatic(string server)
        {
            List<string> retVal = new List<string>();

            ProjectWiseAPI.aaApi_Initialize(0);

            int count = ProjectWiseAPI.aaApi_SelectDatasourcesByServer2(0, server, 0);

            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    string name = ProjectWiseAPI.aaApi_GetDatasourceName(i);
                    retVal.Add(name);
                }
            }

            return retVal;
        }
    }
}
