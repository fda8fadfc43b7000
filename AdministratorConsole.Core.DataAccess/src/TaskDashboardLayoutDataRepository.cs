/*
 * Stores dashboard layouts in the TaskDashboardLayouts table, where Name and ProjectId decide what
 * kind of layout a row is. A row with a Name and no ProjectId is a named layout, which GetAll
 * lists. A row with no Name is a user's default, either global with no ProjectId or tied to one
 * project. Reads and Insert log failures and return null, while the deletes commit through Save,
 * which logs and swallows errors.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
	public class TaskDashboardLayoutDataRepository : ITaskDashboardLayoutDataRepository
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private IRevitDataContext _dbContext;

		public TaskDashboardLayoutDataRepository(string connectionString)
		{
			this._dbContext = new RevitDataContext(connectionString);
		}

		public TaskDashboardLayoutDataRepository(IRevitDataContext context)
		{
			this._dbContext = context;
		}

		public IList<TaskDashboardLayout> GetAll()
		{
			try
			{
				// Excludes default layouts (Name null) and project-scoped rows; an empty result is
				// an empty list, while null means the query failed.
				return this._dbContext.TaskDashboardLayouts.Where(td => td.Name != null && td.ProjectId == null).ToList();
			}
			catch (Exception ex)
			{
				_Log.Error($"Error attempting to get TaskDashboardLayouts", ex);
				return null;
			}
		}

		public TaskDashboardLayout GetDefault(int userId)
		{
			try
			{
				// With no ordering, if several rows match, FirstOrDefault returns just one of
				// them; null means either no default or a failed query.
				return this._dbContext.TaskDashboardLayouts.FirstOrDefault(td => td.UserId == userId && td.Name == null && td.ProjectId == null);
			}
			catch (Exception ex)
			{
				_Log.Error($"Error attempting to get default TaskDashboardLayout", ex);
				return null;
			}
		}

		public TaskDashboardLayout GetDefault(int userId, int projectId)
		{
			try
			{
				return this._dbContext.TaskDashboardLayouts.FirstOrDefault(td => td.UserId == userId && td.Name == null && td.ProjectId == projectId);
			}
			catch (Exception ex)
			{
				_Log.Error($"Error attempting to get default TaskDashboardLayout: {projectId}", ex);
				return null;
			}
		}

		public TaskDashboardLayout Get(int layoutId)
		{
			try
			{
				// Requiring ProjectId to be null means a project layout's id returns null here;
				// the overload that takes projectId finds those rows.
				return this._dbContext.TaskDashboardLayouts.FirstOrDefault(td => td.Id == layoutId && td.ProjectId == null);
			}
			catch (Exception ex)
			{
				_Log.Error($"Error attempting to get TaskDashboardLayout: {layoutId}", ex);
				return null;
			}
		}

		public TaskDashboardLayout Get(int layoutId, int projectId)
		{
			try
			{
				return this._dbContext.TaskDashboardLayouts.FirstOrDefault(td => td.Id == layoutId && td.ProjectId == projectId);
			}
			catch (Exception ex)
			{
				_Log.Error($"Error attempting to get TaskDashboardLayout: {layoutId} - {projectId}", ex);
				return null;
			}
		}

		public TaskDashboardLayout Insert(TaskDashboardLayout taskDashboardLayout)
		{
			try
			{
				this._dbContext.TaskDashboardLayouts.InsertOnSubmit(taskDashboardLayout);
				// Commits directly instead of through Save, so a failure reaches the catch below
				// rather than being swallowed in Save.
				this._dbContext.SubmitChanges();

				return taskDashboardLayout;
			}
			catch (Exception ex)
			{
				// Null on failure, including errors from submitting the changes.
				_Log.Error($"Insert(): An exception occured saving task log", ex);
				return null;
			}
		}

		public void Delete(int layoutId)
		{
			try
			{
				// Deletes every row with this id whatever its ProjectId, unlike the scoped Get
				// overloads; an id with no rows still calls Save with nothing to submit.
				foreach (TaskDashboardLayout layout in this._dbContext.TaskDashboardLayouts.Where(tl => tl.Id == layoutId))
				{
					this._dbContext.TaskDashboardLayouts.DeleteOnSubmit(layout);
				}
				this.Save();
			}
			catch (Exception ex)
			{
				_Log.Error($"Unable to delete layout: {layoutId}", ex);
			}
		}

		public void DeleteByProject(int projectId)
		{
			try
			{
				// Removes all layouts of the project, both defaults and named ones; global rows
				// are never matched, since projectId is a non-null int.
				foreach (TaskDashboardLayout layout in this._dbContext.TaskDashboardLayouts.Where(tl => tl.ProjectId == projectId))
				{
					_dbContext.TaskDashboardLayouts.DeleteOnSubmit(layout);
				}
				this.Save();
			}
			catch (Exception ex)
			{
				_Log.Error($"Unable to delete layout: {projectId}", ex);
			}
		}

		public void Save()
		{
			try
			{
				this._dbContext.SubmitChanges();
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, so both deletes report no failure to their
				// callers.
				_Log.Error("Save(): An exception occured updating the database", ex);
			}
		}
	}
}
