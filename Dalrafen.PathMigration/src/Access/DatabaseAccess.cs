/*
 * Applies a map of old path prefixes to new ones across records of one SQL Server database through
 * an Entity Framework context, and can back the database up first. Each update method opens its
 * own context and edits matching rows in memory while logging the changes. It calls SaveChanges
 * once at the end, and only when testRun is false, so a test run logs everything but writes
 * nothing. PerformBackup instead issues BACKUP DATABASE on a raw connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.PathMigration.Helpers;
using Dalrafen.PathMigration.Models;
using Microsoft.Data.SqlClient;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;

namespace Dalrafen.PathMigration.Access
{
	public class DatabaseAccess
	{
		public static bool ValidConnectionString(string conn)
		{
			using (var context = new DatabaseHelper.SelvaTiaContext(conn))
			{
				try
				{
					// Any exception from this small query, such as a login or network failure,
					// makes the string invalid; a missing project with Id 1 still counts as valid,
					// because FirstOrDefault then just yields null.
					context.CollatedProject.Where(project => project.Id == 1).Select(project => new { project.Id }).FirstOrDefault();
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Rewrites path prefixes in task schedule targets and file filter text for one project.
		/// Every map entry is applied to entities tracked by the same context, and they are saved
		/// together; it returns false only when saving fails, and query errors propagate.
		/// </summary>
		public static bool UpdateTasksAndFilters(string conn, Dictionary<string, string> map, int id, bool testRun)
		{
			using (var context = new DatabaseHelper.SelvaTiaContext(conn))
			{
				foreach (var kvp in map)
				{
					List<string> taskChangeSummary = new List<string>();
					List<string> filterChangeSummary = new List<string>();

					// Trim leading slashes from the key
					string cleanKey = kvp.Key.TrimStart('/', '\\');
					// Build a regular expression pattern that matches the key at the start of the string
					string pattern = "^" + Regex.Escape(cleanKey);

					// Retrieve TaskSchedule records for this project that contain the key
					var taskSchedules = context.TaskSchedules
						.Where(p => p.Target.Contains(cleanKey))
						.Where(v => v.ProjectId == id)
						.ToList();

					// The database filter matches the key anywhere in the text, but the
					// replacement touches it only at the start of a path, so some loaded rows may
					// stay unchanged and are not logged.
					if (taskSchedules.Count > 0)
					{
						foreach (var taskHit in taskSchedules)
						{
							// Get the raw target string and split it using the "|" delimiter.
							string oldVal = taskHit.Target;
							// A target may hold several paths joined by '|', and the pattern is
							// anchored, so each path is matched only at its own start. Example:
							// key '/Projects/A' and value 'New' turn target 'Projects/A/x|Other/B'
							// into 'New/x|Other/B'.
							string[] pathParts = oldVal.Split(new string[] { "|" }, StringSplitOptions.None);
							List<string> updatedParts = new List<string>();

							foreach (var part in pathParts)
							{
								// Replace the matched part with the new value
								string updatedPart = Regex.Replace(part, pattern, kvp.Value, RegexOptions.IgnoreCase);

								// Trim any leading slashes from the updated part
								updatedParts.Add(updatedPart.TrimStart('/', '\\'));
							}

							// Reassemble the individual paths using the proper delimiter.
							taskHit.Target = string.Join("|", updatedParts);

							// If something changed, log the change.
							if (taskHit.Target != oldVal)
							{
								// Every part also loses its leading slashes, so a target where
								// only a leading slash was removed is logged here as a change too.
								taskChangeSummary.Add("REPLACING " + oldVal + " --WITH-- " + taskHit.Target);
							}
						}

						// Report replacements for TaskSchedules
						if (taskChangeSummary.Count > 0)
						{
							Logger.WriteLine($"     Task Target Migrate Summary: {taskChangeSummary.Count} target paths to modify");
							Logger.WriteLine("     Example: " + taskChangeSummary.First());
						}
					}

					// Retrieve FileFilter records for this project that contain the key
					var fileFilters = context.FileFilter
						.Where(p => p.Text.Contains(cleanKey))
						.Where(v => v.ProjectId == id)
						.ToList();

					if (fileFilters.Count > 0)
					{
						foreach (var filterHit in fileFilters)
						{
							// Filter text is treated as a single path with no '|' splitting, so
							// the key is replaced only at the very start of the whole text.
							string oldVal = filterHit.Text;
							// Replace the key with the new value using regex and case-insensitivity
							filterHit.Text = Regex.Replace(oldVal, pattern, kvp.Value, RegexOptions.IgnoreCase);

							// Trim leading slashes from the new text
							filterHit.Text = filterHit.Text.TrimStart('/', '\\');

							if (filterHit.Text != oldVal)
							{
								filterChangeSummary.Add("REPLACING " + oldVal + " --WITH-- " + filterHit.Text);
							}
						}

						// Report replacements for FileFilters
						if (filterChangeSummary.Count > 0)
						{
							Logger.WriteLine($"     File Filter Migrate Summary: {filterChangeSummary.Count} file filters to modify");
							Logger.WriteLine("     Example: " + filterChangeSummary.First());
						}
					}
				}

				// Save changes unless testRun is true
				try
				{
					if (!testRun)
					{
						context.SaveChanges();
					}
				}
				catch (Exception)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Replaces the key anywhere in parameter values with a case-sensitive string.Replace
		/// rather than the anchored regex. It acts on parameters whose action type equals, or whose
		/// name contains, a fixed upload label, and it does not filter by project. It returns
		/// nothing, so a failing save throws to the caller.
		/// </summary>
		public static void UpdatePostTaskActions(string conn, Dictionary<string, string> map, bool testRun)
		{
			using (var context = new DatabaseHelper.SelvaTiaContext(conn))
			{
				foreach (var kvp in map)
				{
					var ptaHitForParameterValue = context.TaskActionParameter.Where(p => p.ParameterValue.Contains(kvp.Key)).Where(v => v.ActionType.ToLower() == "bim360 upload").ToList();
					foreach (var taskActionParameter in ptaHitForParameterValue)
					{
						Logger.WriteLine("     Post Task Action Old Value '" + taskActionParameter.ParameterValue + "'");
						taskActionParameter.ParameterValue = taskActionParameter.ParameterValue.Replace(kvp.Key, kvp.Value);
						Logger.WriteLine("     Post Task Action New Value '" + taskActionParameter.ParameterValue + "'");
					}

					var ptaHitForParameterName = context.TaskActionParameter.Where(p => p.ParameterValue.Contains(kvp.Key)).Where(v => v.ParameterName.ToLower().Contains("bim360 upload")).ToList();
					foreach (var taskActionParameter in ptaHitForParameterName)
					{
						Logger.WriteLine("     Post Task Action Old Value '" + taskActionParameter.ParameterValue + "'");
						taskActionParameter.ParameterValue = taskActionParameter.ParameterValue.Replace(kvp.Key, kvp.Value);
						Logger.WriteLine("     Post Task Action New Value '" + taskActionParameter.ParameterValue + "'");
					}

				}

				if (!testRun)
				{ 
					context.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Sets the working folder of the project with the given id and adds a MonitoringRescan
		/// server process row with status New for it. An unknown id changes nothing.
		/// </summary>
		public static void UpdateWorkingFolder(string conn, string path, int id, bool testRun)
		{
			using (var context = new DatabaseHelper.SelvaTiaContext(conn))
			{
				var projectHit = context.Project.Where(v => v.Id == id).ToList();
				foreach (var project in projectHit)
				{
					project.WorkingFolder = path;
					context.ServerProcess.Add(new ServerProcess
					{
						ProjectId = project.Id,
						Created = DateTime.Now,
						ActionType = "MonitoringRescan",
						CreatedBy = "migration.tool@example.com",
						Status = "New",
						Log = "Re-scan triggered by changes in path migration tool"
					});
				}

				if (!testRun)
				{
					context.SaveChanges();
				}
			}
		}

		internal static void PerformBackup(string connectionString)
		{
			string backupLocation = "";

			using (var context = new DatabaseHelper.SelvaTiaContext(connectionString))
			{
				// The file path is the 'Backups Location' setting plus a backslash and a dated
				// name. The setting is read in its own context, which is closed before the raw
				// connection opens.
				backupLocation = context.SystemSettings.FirstOrDefault(s => s.Name == "Backups Location").Value + @"\" + "selvatia_" + DateTime.Now.ToString("yMMdd") + ".bak";
			}

			using (SqlConnection conn = new SqlConnection(connectionString))
			{
				using (SqlCommand cmd = new SqlCommand())
				{
					cmd.Connection = conn;
					// Allows up to ten minutes before the backup command times out.
					cmd.CommandTimeout = 600; //in seconds
					cmd.CommandText = "BACKUP DATABASE SelvaTia TO DISK=@BackupLocation;";
					cmd.Parameters.Add(new SqlParameter("@BackupLocation", backupLocation));


					//execute the backup command using the connection
					try
					{
						Logger.WriteLine("=> Backing up database to " + backupLocation);
						if (cmd.Connection.State != System.Data.ConnectionState.Open)
						{
							cmd.Connection.Open(); //open database connection
						}

						cmd.ExecuteNonQuery(); // Commit the backup command

						Logger.WriteLine("=> Backup Request Submitted");
						Logger.WriteLine("");
					}
					catch (Exception ex)
					{
						Logger.WriteException($"PerformBackup(: An exception occured while backing up the database.", ex);
						throw;
					}
					finally
					{
						if (cmd.Connection.State == System.Data.ConnectionState.Open)
						{
							cmd.Connection.Close();
						}

						if (conn != null)
						{
							conn.Dispose();
						}
					}
				}
			}
		}
	}
}
