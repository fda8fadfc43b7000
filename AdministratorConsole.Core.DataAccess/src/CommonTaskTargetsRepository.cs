/*
 * Stores common task targets keyed by id and by project through one data context. Get and
 * GetByProjectId return null when they fail. Insert undoes its queued insert and returns null when
 * Save fails. Update restores the entity's previous values before rethrowing. Delete and
 * DeleteByProjectId log and rethrow, so callers of those must handle exceptions.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
	public class CommonTaskTargetsRepository : ICommonTaskTargetsRepository
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IRevitDataContext _dbContext;
		/// <summary>
		/// Set only by the connection-string constructor; the context constructor leaves it null.
		/// </summary>
		private string _databaseConnectionString;

		public CommonTaskTargetsRepository(string databaseConnectionString)
		{
			_dbContext = new RevitDataContext(databaseConnectionString);
			_databaseConnectionString = databaseConnectionString;
		}

		public CommonTaskTargetsRepository(IRevitDataContext context)
		{
			_dbContext = context;
		}

		public CommonTaskTargets Get(int id)
		{
			try
			{
				return _dbContext.CommonTaskTargets.FirstOrDefault(t => t.Id == id);
			}
			catch (Exception ex)
			{
				_Log.Error("Get(" + id + "): An exception occured retrieving common task targets.", ex);
				return null;
			}
		}

		/// <summary>
		/// Returns null, not an empty array, when the query fails. Callers such as
		/// DeleteByProjectId must allow for that.
		/// </summary>
		public CommonTaskTargets[] GetByProjectId(int projectId)
		{
			try
			{
				return _dbContext.CommonTaskTargets.Where(t => t.ProjectId == projectId).ToArray();
			}
			catch (Exception ex)
			{
				_Log.Error("GetByUserId(" + projectId + "): Error retrieving common task targets", ex);
				return null;
			}
		}

		/// <summary>
		/// queued records whether InsertOnSubmit succeeded. Only then does the catch call
		/// DeleteOnSubmit on the same object before logging and returning null.
		/// </summary>
		public CommonTaskTargets Insert(CommonTaskTargets taskTargets)
		{
			bool queued = false;
			try
			{
				_dbContext.CommonTaskTargets.InsertOnSubmit(taskTargets);
				queued = true;
				Save();
				return taskTargets;
			}
			catch (Exception ex)
			{
				if (queued)
				{
					_dbContext.CommonTaskTargets.DeleteOnSubmit(taskTargets);
				}
				_Log.Error("Insert(): Error inserting Common Task Targets", ex);
				return null;
			}
		}

		/// <summary>
		/// A lookup failure is logged and the method returns without throwing, and a missing id is
		/// only logged at Info level. If Save throws, the previous Name, Value and TargetType are
		/// written back to the tracked object before the exception is rethrown. For example, a
		/// rename from "A" to "B" whose save fails leaves Name at "A".
		/// </summary>
		public void Update(int id, string name, string type, string value)
		{
			CommonTaskTargets taskTargets = null;
			try
			{
				taskTargets = _dbContext.CommonTaskTargets.FirstOrDefault(t => t.Id == id);
			}
			catch (Exception ex)
			{
				_Log.Error("Update(): An exception occured retrieving Common Task Targets.", ex);
				return;
			}
			if (taskTargets != null)
			{
				var oldName = taskTargets.Name;
				var oldValue = taskTargets.Value;
				var oldType = taskTargets.TargetType;
				try
				{
					taskTargets.Name = name;
					taskTargets.Value = value;
					taskTargets.TargetType = type;
					Save();
				}
				catch (Exception ex)
				{
					taskTargets.Name = oldName;
					taskTargets.Value = oldValue;
					taskTargets.TargetType = oldType;
					_Log.Error("Update(): Error updating Common Task Targets", ex);
					throw;
				}
			}
			else
			{
				_Log.Info("Update(): Unable to find Common Task Targets " + id + "");
			}
		}

		/// <summary>
		/// Queues the given object for deletion and submits it; errors are logged and then
		/// rethrown.
		/// </summary>
		public void Delete(CommonTaskTargets taskTargets)
		{
			try
			{
				_dbContext.CommonTaskTargets.DeleteOnSubmit(taskTargets);
				Save();
			}
			catch (Exception ex)
			{
				_Log.Error("Delete(): Error deleting Common Task Targets", ex);
				throw;
			}
		}

		/// <summary>
		/// When the lookup fails, GetByProjectId returns null; the loop then throws, and the catch
		/// logs it as a delete error and rethrows it.
		/// </summary>
		public void DeleteByProjectId(int projectId)
		{
			try
			{
				var taskTargets = GetByProjectId(projectId);
				foreach (var tt in taskTargets)
				{
					_dbContext.CommonTaskTargets.DeleteOnSubmit(tt);
				}
				// A single Save submits all queued deletions together. With no matching rows,
				// nothing is queued by this method before the submit.
				Save();
			}
			catch (Exception ex)
			{
				_Log.Error("Delete(): Error deleting Common Task Targets", ex);
				throw;
			}
		}

		/// <summary>
		/// Any exception from SubmitChanges is passed on to the caller through the catch.
		/// </summary>
		public void Save()
		{
			try
			{
				_dbContext.SubmitChanges();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

	}
}
