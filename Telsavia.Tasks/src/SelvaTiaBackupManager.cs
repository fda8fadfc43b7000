using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using log4net;

//------------------------------------------------------
//
// Summary of SelvaTia backup:
//
// Find:
//  System Setting: "Backup System Database"
//	System Setting: "Backups Location"
// If "Backup System Database" is true ...
//	Get completion time of the last SelvaTiaBackup server process
//	If 7 days passed ... Run RunSelvaTiaBackup Stored Procedure (TEMP location)\SelvaTia.bak )
//	Copy (TEMP location)\SelvaTia.bak  to "Backups Location" directory
//	
namespace Telsavia.Tasks {
	public class SelvaTiaBackupManager {
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static string _connectionString;

		public static void Initialize(string connectionString)
		{
			_connectionString = connectionString;
		}

		/// <summary>
		/// Returns false when TEMP is unset, a setting is missing or not "true", the newest backup
		/// has not completed, or it completed under 7 days ago. Otherwise returns true, even when
		/// the stored procedure fails and only logs.
		/// </summary>
		public static bool RunSelvaTiaBackup(string user)
		{
			int procId = -1;
			string backupLoc = "";
			string tempLoc = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine);

			if (string.IsNullOrEmpty(tempLoc))
			{
				_log.Info("TEMP system variable is null");
				return false;
			}
			

			using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connectionString))
			{
				SystemSetting setting = dc.SystemSettings.FirstOrDefault(s => s.Name == "Backup System Database");

				if (setting == null)
				{
					_log.Info("Could not find system setting: Backup System Database");
					return false;
				}
				
				_log.Info("Backup System Database system setting: " + setting.Value);

				// The comparison ignores case. A null value counts as disabled.
				if (setting.Value?.ToLower() != "true")
				{
					return false;
				}

				SystemSetting loc = dc.SystemSettings.FirstOrDefault(s => s.Name == "Backups Location");

				if (loc == null)
				{
					_log.Info("Could not find system setting: Backups Location");
					return false;
				}

				_log.Info("Backups Location system setting: " + loc.Value);
				backupLoc = loc.Value; // Permanent backup copy is placed here

				ServerProcess lastBackup = dc.ServerProcesses.Where(sp => sp.ActionType == "SelvaTiaBackup")
				                             .OrderByDescending(sp => sp.Created)
				                             .FirstOrDefault();


				// Has it been 7 days since last backup-process
				if (lastBackup != null)
				{
					// A newest backup row with no completion time blocks a second backup from
					// starting.
					if (lastBackup.Completed == null)
					{
						return false;
					}

					// was a successfull backup
					if (DateTime.Now < lastBackup.Completed.Value.Date.AddDays(7))
					{
						return false;
					}
				}

				// The row is saved first so its Id can be passed to the procedure as
				// @ServerProcessId.
				ServerProcess job = new ServerProcess {ActionType = "SelvaTiaBackup", Created = DateTime.Now, Status = "", CreatedBy = user};

				dc.ServerProcesses.InsertOnSubmit(job);
				dc.SubmitChanges();
				procId = job.Id;
			}

			if (procId != -1)
			{
				// use a new connection for each new backupset (transaction log backups)
				using (var conn = new SqlConnection(_connectionString))
				{
					conn.Open();

					try
					{
						using (var c = new SqlCommand())
						{
							c.Parameters.Add("@ServerProcessId", SqlDbType.Int).Value = procId;
							c.Parameters.Add("@BackupLocation", SqlDbType.NVarChar).Value = tempLoc + @"\SelvaTia.bak";
							// 600 seconds, so the backup has 10 minutes to finish.
							c.CommandTimeout = 600;
							c.CommandText = "RunSelvaTiaBackup";
							c.CommandType = CommandType.StoredProcedure;
							c.Connection = conn;
							c.ExecuteNonQuery();
							_log.Debug("Executed RunSelvaTiaBackup Stored Procedure");
						}
					}
					catch (Exception e)
					{
						_log.Error("Exception in RunSelvaTiaBackup Stored Procedure", e);
					}
				}
			}

			// now copy the backup to backupLoc
			if (File.Exists(Path.Combine(tempLoc, "SelvaTia.bak")))
			{
				File.Copy(Path.Combine(tempLoc, "SelvaTia.bak"), Path.Combine(backupLoc, "SelvaTia.bak"), true);
			}

			return true;
		}
	}
}
