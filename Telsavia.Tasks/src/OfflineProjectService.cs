/*
 * Takes each project database offline or brings it back online so that its SQL Server state
 * matches the project's Active flag. UpdateStatus loads the projects, keeps their database names
 * in _allProjectDbs, and reads the current state of those databases from sys.databases. Each
 * project whose state disagrees with its flag is then changed with ALTER DATABASE. Before the
 * first database is taken offline, one scan of sysprocesses finds the processes that block others,
 * and that snapshot is reused for every project in the pass. Each database step opens its own
 * connection and logs errors without rethrowing them, so a single failure does not stop the pass.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;


namespace Telsavia.Tasks
{
    internal class OfflineProjectService
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _connectionString;

        /// <summary>
        /// One sys.databases row: the numeric state and its text description. isOffline and
        /// isOnline compare the description case-insensitively. Other states such as RESTORING
        /// satisfy neither check, so databases in those states are never changed.
        /// </summary>
        private class DatabaseStatus
        {
            public int Status { get; set; }
            public string StatusDescription { get; set; }

            internal bool isOffline()
            {
                return (this.StatusDescription.ToLower() == "offline");
            }

            internal bool isOnline()
            {
                return (this.StatusDescription.ToLower() == "online");
            }
        }

        public OfflineProjectService(string connectionString)
        {
            this._connectionString = connectionString;
        }

        /// <summary>
        /// Filter used by getDbStatuses and CheckBlockedProcesses to skip databases that are not
        /// project databases. It is matched by exact string. When it is null or empty, nothing is
        /// filtered, so UpdateStatus must fill it before either of those methods runs.
        /// </summary>
        private List<string> _allProjectDbs;

        /// <summary>
        /// The steps must run in this order: the filter list is built before the status scan, and
        /// the status map feeds the comparison step.
        /// </summary>
        internal void UpdateStatus()
        {
            var psCurr = new DataServices.ProjectService(_connectionString);

            // first get the list of database names from the database...
            var projects = psCurr.GetAllProjects();       // Since there is no position of Active or Archived in the Projects table, no need to check position at this time.
            _allProjectDbs = projects.Select(x => x.ProjectDatabase).ToList();


            _log.Debug("Initalizing all databases status as offline/online");

            IDictionary<string, DatabaseStatus> dbToStatus = getDbStatuses();

            _log.Debug("Testing each Dalrafen database for active/inactive status.");

            checkActiveAndInactiveStatus(projects, dbToStatus);


        }

        /// <summary>
        /// Returns the blocked-process map, or null if no database needed to go offline during this
        /// pass.
        /// </summary>
        private IDictionary<string,List<int>> checkActiveAndInactiveStatus(IList<Project> allProjects, IDictionary<string, DatabaseStatus> dbToStatus)
        {
            IDictionary<string, List<int>> blockedProcesses = null;
            foreach (var p in allProjects)
            {
                bool expectedToBeOnline = p.Active;
                // A project whose database is missing from the status map is only warned about.
                // This happens for every project if the status query failed, because the map then
                // comes back empty or partial.
                if (!dbToStatus.Any(x => x.Key.ToLower() == p.ProjectDatabase.ToLower()))
                {
                    _log.Warn("Unable to find project database " + p.ProjectDatabase + " in sys.databases");
                    continue;
                }
                // Database names are matched case-insensitively here, although the status map
                // itself is keyed by the name exactly as it appears in sys.databases.
                var dbState = dbToStatus.First(x => x.Key.ToLower() == p.ProjectDatabase.ToLower()).Value;
                if (!expectedToBeOnline && dbState.isOnline())
                {
                    //lazy evaluate blocked processes...
                    if (null == blockedProcesses)
                    {
                       blockedProcesses= CheckBlockedProcesses();
                    }
                    makeOffline(p, blockedProcesses);
                }
                // The two checks are independent, but a description cannot be both online and
                // offline, so at most one action runs per project.
                if (expectedToBeOnline && dbState.isOffline())
                {
                    makeOnline(p);
                }
            }
            return blockedProcesses;
        }

        /// <summary>
        /// On any error, returns the rows collected before the failure, which may be none. Callers
        /// cannot tell a partial map from a complete one.
        /// </summary>
        private IDictionary<string, DatabaseStatus> getDbStatuses()
        {
            IDictionary<string, DatabaseStatus> dbToStatus = new Dictionary<string, DatabaseStatus>();
            // open a new connection so we can get status
            try
            {
                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(@"SELECT Name, State, state_desc FROM sys.databases", conn))
                    {
                        using (SqlDataReader tResults = cmd.ExecuteReader())
                        {
                            while (tResults.Read())
                            {
                                string dbName = tResults.GetString(0);

                                //if the projects we have to check have been gotten from the DB, and the database isn't one of the dalrafen ones, skip...                                
                                if (_allProjectDbs != null && _allProjectDbs.Count > 0 && !_allProjectDbs.Contains(dbName))
                                    continue;


                                // The state column is a tinyint, so it is read as a byte.
                                byte stat = tResults.GetByte(1);
                                string statDesc = tResults.GetString(2);
                                // set the project to the appropriate value...
                                DatabaseStatus ds = new DatabaseStatus { Status = stat, StatusDescription = statDesc };
                                dbToStatus.Add(dbName, ds);
                            }
                        }
                    }
                }
                return dbToStatus;
            }
            catch (Exception ex)
            {
                _log.Error("OfflineProjectService-UpdateStatus(): Error", ex);
            }

            return dbToStatus;
        }

        private void makeOnline(Project p)
        {
            _log.Info("Making database " + p.ProjectDatabase + " online...");

            try
            {
                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    conn.Open();

                    // Doubling any ']' keeps the name inside one bracket-delimited identifier. For
                    // example, a]b becomes [a]]b].
                    using (SqlCommand cmd = new SqlCommand("ALTER DATABASE [" + p.ProjectDatabase.Replace("]", "]]") + "] SET ONLINE", conn))
                    {
                        // For an ALTER DATABASE statement, ExecuteNonQuery normally reports -1
                        // rather than a real row count.
                        int changedRows = cmd.ExecuteNonQuery();
                        _log.Info(string.Format("Database {0} is online - ({1}) rows changed...", p.ProjectDatabase, changedRows));

                    }

                }
            }
            catch (Exception ex)
            {
                _log.Error("OfflineProjectService-makeOnline(): Error", ex);
            }

        }

        /// <summary>
        /// Known blockers are killed first. ROLLBACK IMMEDIATE then rolls back and disconnects any
        /// other sessions that are still open. A failure is only logged, so the database is retried
        /// on the next UpdateStatus pass.
        /// </summary>
        private void makeOffline(Project p, IDictionary<string, List<int>> blockedProcesses)
        {
            //free processes first
            FreeProcesses(p, blockedProcesses);

            _log.Info("Making database " + p.ProjectDatabase + " offline...");

            try
            {
                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand("ALTER DATABASE [" + p.ProjectDatabase.Replace("]", "]]") + "] SET OFFLINE WITH ROLLBACK IMMEDIATE", conn))
                    {
                        cmd.ExecuteNonQuery(); // will throw if there is an error...
                        _log.Info("Database " + p.ProjectDatabase + " is now offline...");
                    }

                }
            }
            catch (Exception ex)
            {
                _log.Error("OfflineProjectService-makeOnline(): Error", ex);
            }

        }

        /// <summary>
        /// Always returns true. The lowercased lookup matches the keys written by
        /// CheckBlockedProcesses. Each KILL runs on its own connection inside its own try, so one
        /// failed kill does not stop the rest.
        /// </summary>
        private bool FreeProcesses(Project p, IDictionary<string, List<int>> blockedProcesses)
        {
            _log.Info("Freeing processes using database " + p.ProjectDatabase + "...");
            // get blocked processes...
            try
            {
                if (!blockedProcesses.ContainsKey(p.ProjectDatabase.ToLower()))
                    return true; // we're done - no processes to kill...

                // The same SPID can appear more than once, once for each process it blocks. A
                // repeated KILL of that SPID is attempted again and any error is logged.
                foreach (int spid in blockedProcesses[p.ProjectDatabase.ToLower()])
                {
                    try
                    {
                        _log.Info(string.Format("Trying to kill blocking process {0} for database {1}...", spid, p.ProjectDatabase));
                        using (SqlConnection conn = new SqlConnection(_connectionString))
                        {
                            conn.Open();
                            using (SqlCommand cmd = new SqlCommand("KILL " + spid.ToString(), conn))
                            {
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Unable to kill process {0}", spid), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("OfflineProjectService-FreeProcesses(): Error", ex);
            }

            return true;
        }

        /// <summary>
        /// Lists, per lowercased database name, the SPIDs that block processes in that database.
        /// Example: if SPIDs 61 and 62 in database X are both blocked by SPID 55, the map holds X →
        /// [55, 55].
        /// </summary>
        private IDictionary<string, List<int>> CheckBlockedProcesses()
        {
            _log.Info("Reading for databases with blocking processes");
            IDictionary<string, List<int>> blockedProcesses = new Dictionary<string, List<int>>();
            try
            {
                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(@"SELECT sp.[status], blocked BlkBy, sd.name dbName FROM master.dbo.sysprocesses sp JOIN master.dbo.sysdatabases sd ON sp.dbid = sd.dbid", conn))
                    {
                        using (SqlDataReader tResults = cmd.ExecuteReader())
                        {
                            while (tResults.Read())
                            {
                                // A row that cannot be read is logged and skipped, and the
                                // remaining rows are still processed.
                                try
                                {
                                    // row 0 status of thread (e.g. sleeping)
                                    string status = tResults.GetString(0);

                                    // row 1 blocking thread
                                    short blkBy = tResults.GetInt16(1);

                                    //row 2 database name
                                    string dbName = tResults.GetString(2);

                                    //if the projects we have to check have been gotten from the DB, and the database isn't one of the dalrafen ones, skip...                                
                                    if (_allProjectDbs != null && _allProjectDbs.Count > 0 && !_allProjectDbs.Contains(dbName))
                                        continue;

                                    _log.Info(string.Format("SysDatabase {0}: status {1}({2})", dbName, status, blkBy));

                                    // The blocked column is 0 for a process that is not blocked,
                                    // so only real blocker SPIDs are recorded.
                                    if (blkBy > 0)
                                    {
                                        // record that the database has blocking processes...
                                        if (blockedProcesses.ContainsKey(dbName.ToLower()))
                                        {
                                            blockedProcesses[dbName.ToLower()].Add(blkBy);
                                        }
                                        else
                                        {
                                            blockedProcesses.Add(dbName.ToLower(), new List<int> { blkBy });
                                        }

                                    }
                                }
                                catch (Exception ex)
                                {
                                    _log.Error("OfflineProjectService-CheckBlockedProcesses(): Error on one read of a row", ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("OfflineProjectService-CheckBlockedProcesses(): Error", ex);
            }

            return blockedProcesses;
        }
    }
}
