/*
 * Rebuilds a per-project summary of total completed task time in the TaskTimeSummary table.
 * CleanExisting deletes summary rows for known projects through LINQ to SQL, AddTimeSummariesSql
 * inserts fresh totals with one raw SQL statement, and RemoveDuplicateTimeSummariesSql leaves one
 * row per ProjectId. Each method opens its own data context from the stored connection string,
 * logs failures and returns false rather than throwing. The methods share no state beyond the
 * table itself.
 */
using System;
using System.Linq;
using System.Reflection;
using log4net;

namespace Telsavia.Tasks.DataAccess
{
    internal class TaskTimeSummaryDataAccess
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Connection string handed to every data context this class creates.
        /// </summary>
        private string _connStr = string.Empty;

        internal TaskTimeSummaryDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        /// <summary>
        /// Reads at most one row, so the check stays cheap. Any exception, such as a bad connection
        /// or a missing table, is logged and turns into false.
        /// </summary>
        public bool TestAccess()
        {
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    context.TaskTimeSummaries.Take(1).ToList();
                } catch(Exception e)
                {
                    log.Error("Error accessing task time summary database table", e);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads at most 2000 project ids, fetches the summaries whose ProjectId is among them, and
        /// marks each for deletion. The deletions go out in one SubmitChanges call through Save.
        /// With nothing to delete it returns true without submitting.
        /// </summary>
        internal bool CleanExisting()
        {
			try
			{
                log.Info("Clean Existing Task Time Summary...");
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
                    context.CommandTimeout = 300;

                    var dalrafenProjects = context.Projects.Select(p => p.Id).Take(2000).ToList();

					// The ProjectId null check keeps rows without a project out of the match.
					// Contains on the local id list is sent to the database as an IN list.
					var taskSummaries = context.TaskTimeSummaries.Where(ts => ts.ProjectId != null && dalrafenProjects.Contains(ts.ProjectId)).ToList();

					if (taskSummaries == null || taskSummaries.Count == 0)
					{
						return true;
					}

					foreach (var keyResult in taskSummaries)
					{
                        context.TaskTimeSummaries.DeleteOnSubmit(keyResult);
					}
					// save task summary changes
					this.Save(context);
                    log.Info($"Cleaning up {taskSummaries.Count} task summary rows");

				}

				return true;
			}
			catch (Exception e)
			{
				log.Error("CleanupExisting(): Unable to retrieve task summaries for projects", e);
				return false;
			}
        }

        public bool AddTimeSummariesSql()
        {
            try
            {
                log.Info("Add Task Time Summary to Database...");
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    context.CommandTimeout = 600;
                    // Sums minutes per project for top-level tasks (ParentId IS NULL) that are
                    // completed, have both dates set and started before they finished. For
                    // example, two tasks in project 7, each running 09:00 to 10:30, give DATEDIFF
                    // 90 each and insert the row (7, 180). The JOIN drops tasks whose project row
                    // is absent. Rows are appended, so each run adds another row per project.
                    var insertQuery = "INSERT INTO TaskTimeSummary (ProjectId, TotalTaskTime) SELECT        t.ProjectId, SUM(DATEDIFF(mi, t.StartDate, t.DateCompleted)) AS TotalTaskTime FROM          Tasks t JOIN          Project p ON p.Id = t.ProjectId WHERE         Status LIKE 'completed' AND                  t.StartDate IS NOT NULL AND                  t.DateCompleted IS NOT NULL AND\t\t\t\t   t.StartDate < t.DateCompleted AND                  t.ParentId IS NULL GROUP BY      t.ProjectId";
                    
                    var insertRows = context.ExecuteCommand(insertQuery);
                    
                    log.Info($"Added {insertRows} task summary rows.");
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("AddTimeSummariesSql(): Error inserting task time summaries", e);
                return false;
            }
        }

        public bool RemoveDuplicateTimeSummariesSql()
        {
            try
            {
                log.Info("Removing Duplicates from Task Time Summary Database...");
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    context.CommandTimeout = 600;
                    // Within each ProjectId group, only the row with the largest Id survives. For
                    // example, project 7 rows with Id 3 and Id 9 leave only Id 9. Rows with a NULL
                    // ProjectId form one group of their own.
                    var deleteQuery = @"DELETE FROM [TaskTimeSummary] WHERE Id NOT IN (    SELECT MAX(Id) AS MaxRecordID    FROM [TaskTimeSummary]    GROUP BY [ProjectId] )";
                    var deleteRows = context.ExecuteCommand(deleteQuery);

                    log.Info($"Removed {deleteRows} task summary rows.");
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("RemoveDuplicateTimeSummariesSql(): Error removing duplicate task time summaries", e);
                return false;
            }
        }

		/// <summary>
		/// Save the updated task time summaries.
		/// </summary>
		/// <param name="context">TaskDataClassesDataContext</param>
		private void Save(TaskDataClassesDataContext context)
		{
			try
			{
				context.SubmitChanges();
			}
			catch (Exception ex)
			{
                log.Error("Error updating Task Time Summaries", ex);
				// Rethrows after logging, so CleanExisting's catch also logs and returns false.
				throw;
			}
		}
	}
}
