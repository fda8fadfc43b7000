/*
 * Runs a database backup at most once a week and copies the resulting .bak file into a configured
 * folder. Initialize must be called first, because RunSelvaTiaBackup uses the static connection
 * string. A run checks the TEMP variable, the two system settings and the last ServerProcess row
 * of type "SelvaTiaBackup". It then inserts a new ServerProcess row. That row's id goes to the
 * RunSelvaTiaBackup stored procedure, which writes the backup to TEMP. The file is then copied to
 * the backup location.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using log4net;

namespace Telsavia.Tasks
{
    public class SelvaTiaBackupManager
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static string _connectionString;

        /// <summary>
        /// Stores the connection string for every later call; it is not validated here.
        /// </summary>
        public static void Initialize(string connectionString)
        {
            _connectionString = connectionString;
        }

        public static bool RunSelvaTiaBackup(string user)
        {
            int processId = -1;
            string location = "";

            //get temp folder: C:\Windows\System32\config\systemprofile\AppData\Local\Temp
            string temp = System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.Machine);
            // Uses the machine-level TEMP variable, not the current user's, and gives up when it
            // is unset or empty.
            if (String.IsNullOrEmpty(temp))
            {
                _log.Info("TEMP system variable is null");
               return false;
            }

            using (var context = new TaskDataClassesDataContext(_connectionString))
            {
                //getting system setting 
                SystemSetting setting = context.SystemSettings.FirstOrDefault(s => s.Name == "Backup System Database");
                if (setting == null )
                {
                    _log.Info("Could not find system setting: Backup System Database");
                    return false;
                }
                _log.Info("Backup System Database system setting: " + setting.Value);
                // Only a value equal to "true", ignoring case, continues. A null value makes the
                // null-conditional chain yield null, which "?? true" turns into true, so the
                // method returns false.
                if (!setting.Value?.ToLower().Equals("true") ?? true)
                {
                    return false;
                }

                //getting location of .bak file from system setting
                SystemSetting location_setting = context.SystemSettings.FirstOrDefault(s => s.Name == "Backups Location");
                if (location_setting == null)
                {
                    _log.Info("Could not find system setting: Backups Location");
                    return false;
                }
                _log.Info("Backups Location system setting: " + location_setting.Value);
                location = location_setting.Value;

                //check executed date < this date timeapn-7 days
                var serverProcess = context.ServerProcesses.Where(sp => sp.ActionType == "SelvaTiaBackup")
                   .OrderByDescending(sp => sp.Created).FirstOrDefault();

                // Backup only once a week
                if (serverProcess != null)
                {
                    // A newest row without a Completed time blocks any new backup until that row
                    // gets one.
                    if (!serverProcess.Completed.HasValue)
                    {
                        return false;
                    }

                    // Counted from midnight of the completion day, e.g. completed Monday 15:00
                    // allows the next run from the following Monday 00:00.
                    if (DateTime.Now < serverProcess.Completed.Value.Date.AddDays(7))
                    {
                        return false;
                    }
                }

                var pro = new ServerProcess
                {
                    ActionType = "SelvaTiaBackup",
                    Created = DateTime.Now,
                    Status = "",
                    CreatedBy = user
                };

                // Submitting assigns the new row's Id, which the stored procedure receives as
                // @ServerProcessId.
                context.ServerProcesses.InsertOnSubmit(pro);
                context.SubmitChanges();

                processId = pro.Id;
            }
            
            if (processId != -1)
            {
                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    conn.Open();
                    try
                    {
                        using (SqlCommand command = new SqlCommand())
                        {
                            command.Parameters.Add("@ServerProcessId", SqlDbType.Int).Value = processId;
                            command.Parameters.Add("@BackupLocation", SqlDbType.NVarChar).Value = temp + "\\SelvaTia.bak";
                            // The timeout is in seconds.
                            command.CommandTimeout = 600; // 10 minutes
                            command.CommandText = "RunSelvaTiaBackup";
                            command.CommandType = CommandType.StoredProcedure;
                            command.Connection = conn;

                            command.ExecuteNonQuery();

                            _log.Debug("Executed RunSelvaTiaBackup Stored Procedure");
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Exception in RunSelvaTiaBackup Stored Procedure", ex);
                    }
                }
            }

            //move .bak file to the location setting
            if (File.Exists(Path.Combine(temp,"SelvaTia.bak")))
            {
                File.Copy(Path.Combine(temp, "SelvaTia.bak"), Path.Combine(location, "SelvaTia.bak"), true);
            }

            return true;
        }
    }
}
