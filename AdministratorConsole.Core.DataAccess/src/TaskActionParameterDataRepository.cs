/*
 * Reads, adds and removes the action parameters that belong to a task schedule, through a data
 * context that is passed in or built from a connection string. Insert and Delete stage their
 * changes and return Save's result, which turns a failed submit into false after logging it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess {
	public class TaskActionParameterDataRepository : ITaskActionParameterDataRepository {
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private IRevitDataContext _dbContext;

		public TaskActionParameterDataRepository(string databaseConnectionString) {
			_dbContext = new RevitDataContext(databaseConnectionString);
		}

		public TaskActionParameterDataRepository(IRevitDataContext context) {
			_dbContext = context;
		}


		/// <summary>
		/// Only the submit is guarded; an exception from InsertOnSubmit itself reaches the caller.
		/// </summary>
		public bool Insert(TaskActionParameter taskActionParameter) {
			_dbContext.TaskActionParameters.InsertOnSubmit(taskActionParameter);
			return Save();
		}


		public IList<TaskActionParameter> Get(int taskScheduleId) {
			try {
				return _dbContext.TaskActionParameters.Where(tap => tap.TaskScheduleId == taskScheduleId).ToList();
			} catch ( Exception e ) {
				_Log.Error("Get(): An exception occured retrieving task action parameters", e);
				return new List<TaskActionParameter>();
			}
		}

		/// <summary>
		/// Deletes all task parameters for that task schedule
		/// </summary>
		/// <param name="taskScheduleId"></param>
		/// <returns></returns>
		public bool Delete(int taskScheduleId) {
			// The query is not inside a try. A schedule with no parameters stages nothing, and the
			// method still returns true when the submit succeeds.
			foreach (TaskActionParameter parameter in _dbContext.TaskActionParameters.Where(tap => tap.TaskScheduleId == taskScheduleId)) {
				_dbContext.TaskActionParameters.DeleteOnSubmit(parameter);
			}

			return Save();
		}

		public bool Save() {
			try {
				_dbContext.SubmitChanges();
				return true;
			} catch ( Exception e ) {
				_Log.Error("Save(): An exception occured updating the database", e);
				return false;
			}
		}
	}
}
