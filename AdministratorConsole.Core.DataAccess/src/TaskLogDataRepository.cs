/*
 * Reads and appends task log entries for one task or for a list of tasks. Insert submits each
 * entry immediately, and Dispose releases the data context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess {
  public class TaskLogDataRepository : ITaskLogDataRepository, IDisposable {
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private IRevitDataContext _dbContext;


		public TaskLogDataRepository(string connectionString) {
			_dbContext = new RevitDataContext(connectionString);
		}

		public TaskLogDataRepository(IRevitDataContext context) {
			_dbContext = context;
		}

		public IList<TaskLog> GetAll(int taskId) {
			try {
				return _dbContext.TaskLogs.Where(tl => tl.TaskId == taskId).ToList();
			} catch (Exception e) {
				_Log.Error("GetAll(): An exception occured retrieving task logs", e);
				return new List<TaskLog>();
			}
		}

		/// <summary>
		/// Runs one query per id and appends the results in the order of taskIds, so a repeated id
		/// repeats its entries. A null list throws inside the try and yields an empty list.
		/// </summary>
		public IList<TaskLog> GetAll(IList<int> taskIds) {
			try {
				List<TaskLog> taskLogs = new List<TaskLog>();
				foreach ( int taskId in taskIds ) {
					taskLogs.AddRange(_dbContext.TaskLogs.Where(tl => tl.TaskId == taskId));
				}

				return taskLogs;
			} catch ( Exception e ) {
				_Log.Error("GetAll(): An exception occured retrieving task logs", e);
				return new List<TaskLog>();
			}
		}

		/// <summary>
		/// Save does not catch exceptions, so a failed submit is logged here and reported as false.
		/// </summary>
		public bool Insert(TaskLog taskLog) {
			try {
				_dbContext.TaskLogs.InsertOnSubmit(taskLog);

				Save();

				return true;
			} catch (Exception e) {
				_Log.Error("AddTaskTog(): An exception occured saving task log", e);
				return false;
			}
		}

		public void Save() {
			_dbContext.SubmitChanges();
		}

		/// <summary>
		/// Disposes the context even when it was supplied to the constructor, so no other holder of
		/// that context can use it afterward.
		/// </summary>
		public void Dispose() {
			_dbContext.Dispose();
		}
	}
}
