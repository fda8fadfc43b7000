/*
 * Manages plugin settings assigned to projects. They can be looked up by the project's external
 * id, by its numeric id, by type within a project, or all at once. They can be inserted, or
 * deleted for a whole project or for one type within it. Every operation except Save catches its
 * exceptions, logs them and falls back to an empty list, null or no action. Insert and both Delete
 * overloads finish with Save, which submits all changes pending on the shared context.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
	public class AssignedProjectPluginSettingDataRepository : IAssignedProjectPluginSettingDataRepository
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IRevitDataContext _dbContext;

		public AssignedProjectPluginSettingDataRepository(string connectionString)
		{
			_dbContext = new RevitDataContext(connectionString);
		}

		public AssignedProjectPluginSettingDataRepository(IRevitDataContext context)
		{
			_dbContext = context;
		}

		/// <summary>
		/// This overload matches the string against the related Project's ExternalId, while the int
		/// overload below compares the ProjectId column directly.
		/// </summary>
		public IList<AssignedProjectPluginSetting> GetAll(string projectId)
		{
			try
			{
				return _dbContext.AssignedProjectPluginSettings.Where(apps => apps.Project.ExternalId == projectId).ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("GetAll(" + projectId + "): An exception occured retrieving AssignedProjectPluginSetting", ex);
				return new List<AssignedProjectPluginSetting>();
			}
		}

		public IList<AssignedProjectPluginSetting> GetAll(int projectId)
		{
			try
			{
				return _dbContext.AssignedProjectPluginSettings.Where(apps => apps.ProjectId == projectId).ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("GetAll(" + projectId + "): An exception occured retrieving AssignedProjectPluginSetting", ex);
				return new List<AssignedProjectPluginSetting>();
			}
		}

		/// <summary>
		/// Returns every setting across all projects, or an empty list if the query fails.
		/// </summary>
		public IList<AssignedProjectPluginSetting> GetAll()
		{
			try
			{
				return _dbContext.AssignedProjectPluginSettings.ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("GetAll(): An exception occured retrieving AssignedProjectPluginSetting", ex);
				return new List<AssignedProjectPluginSetting>();
			}
		}

		/// <summary>
		/// Leading and trailing whitespace is ignored on both sides of the Type comparison, and the
		/// first match is returned. The result is null both when nothing matches and when the query
		/// throws.
		/// </summary>
		public AssignedProjectPluginSetting Get(string type, int projectId)
		{
			try
			{
				return _dbContext.AssignedProjectPluginSettings.FirstOrDefault(apps => apps.Type.Trim() == type.Trim() && apps.ProjectId == projectId);
			}
			catch (Exception ex)
			{
				_Log.Error("Get(" + type + ", " + projectId + "): An exception occured retrieving AssignedProjectPluginSetting", ex);
				return null;
			}
		}

		/// <summary>
		/// Returns the inserted object after a successful Save, or null after logging a failure.
		/// </summary>
		public AssignedProjectPluginSetting Insert(AssignedProjectPluginSetting assignedProjectPluginSetting)
		{
			try
			{
				_dbContext.AssignedProjectPluginSettings.InsertOnSubmit(assignedProjectPluginSetting);
				Save();
				return assignedProjectPluginSetting;
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(): An exception occured inserting AssignedProjectPluginSetting", ex);
				return null;
			}
		}

		/// <summary>
		/// Type is compared case-insensitively by lowering both sides, and only rows of the given
		/// project are removed. If the lookup fails, the list stays empty and Save still runs.
		/// </summary>
		public void Delete(int projectId, string projectType)
		{
			IList<AssignedProjectPluginSetting> assignedProjectPluginSettings = new List<AssignedProjectPluginSetting>();
			try
			{
				assignedProjectPluginSettings = _dbContext.AssignedProjectPluginSettings.Where(setting => setting.ProjectId == projectId && setting.Type.ToLower() == projectType.ToLower()).ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(): Error retrieving AssignedProjectPluginSetting", ex);
			}
			try
			{
				foreach (var assignedProjectPluginSetting in assignedProjectPluginSettings)
				{
					_dbContext.AssignedProjectPluginSettings.DeleteOnSubmit(assignedProjectPluginSetting);
				}
				Save();
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(" + projectId + "): Error deleting AssignedProjectPluginSetting", ex);
			}
		}

		/// <summary>
		/// Removes every setting of the project regardless of type, with the same handling of
		/// lookup and save errors as the typed overload.
		/// </summary>
		public void Delete(int projectId)
		{
			IList<AssignedProjectPluginSetting> assignedProjectPluginSettings = new List<AssignedProjectPluginSetting>();
			try
			{
				assignedProjectPluginSettings = _dbContext.AssignedProjectPluginSettings.Where(setting => setting.ProjectId == projectId).ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(): Error retrieving AssignedProjectPluginSetting", ex);
			}
			try
			{
				foreach (var assignedProjectPluginSetting in assignedProjectPluginSettings)
				{
					_dbContext.AssignedProjectPluginSettings.DeleteOnSubmit(assignedProjectPluginSetting);
				}
				Save();
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(" + projectId + "): Error deleting AssignedProjectPluginSetting", ex);
			}
		}

		/// <summary>
		/// Exceptions from SubmitChanges reach the caller; the other methods wrap this call.
		/// </summary>
		public void Save()
		{
			_dbContext.SubmitChanges();
		}
	}
}
