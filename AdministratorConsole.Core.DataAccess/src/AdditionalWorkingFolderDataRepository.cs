/*
 * Lists, adds and removes a project's additional working folders through one data context. Every
 * public operation except Save catches its exceptions, logs them and returns an empty list, a null
 * or nothing. Insert and Delete both call Save, which submits every change pending on the shared
 * context, not only their own.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
	public class AdditionalWorkingFolderDataRepository : IAdditionalWorkingFolderDataRepository
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IRevitDataContext _dbContext;

		public AdditionalWorkingFolderDataRepository(string connectionString)
		{
			_dbContext = new RevitDataContext(connectionString);
		}

		public AdditionalWorkingFolderDataRepository(IRevitDataContext context)
		{
			_dbContext = context;
		}

		/// <summary>
		/// A failed query also yields an empty list, so a caller cannot tell an error from a
		/// project with no folders.
		/// </summary>
		public IList<AdditionalWorkingFolder> GetAll(int projectId)
		{
			try
			{
				return _dbContext.AdditionalWorkingFolders.Where(aw => aw.ProjectId == projectId).ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("GetAll(" + projectId + "): Error retrieving AdditionalWorkingFolder", ex);
				return new List<AdditionalWorkingFolder>();
			}
		}

		/// <summary>
		/// Returns the same object after submission, or null if queuing or saving threw.
		/// </summary>
		public AdditionalWorkingFolder Insert(AdditionalWorkingFolder additionalWorkingFolder)
		{
			try
			{
				_dbContext.AdditionalWorkingFolders.InsertOnSubmit(additionalWorkingFolder);
				Save();
				return additionalWorkingFolder;
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(): Error inserting AdditionalWorkingFolder", ex);
				return null;
			}
		}

		/// <summary>
		/// If the lookup throws, the list stays empty and Save still runs, submitting whatever else
		/// is pending on the context. Errors from either step are logged, not thrown.
		/// </summary>
		public void Delete(int projectId)
		{
			IList<AdditionalWorkingFolder> AdditionalWorkingFolders = new List<AdditionalWorkingFolder>();
			try
			{
				AdditionalWorkingFolders = _dbContext.AdditionalWorkingFolders.Where(aw => aw.ProjectId == projectId).ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(): Error retrieving AdditionalWorkingFolders", ex);
			}
			try
			{
				foreach (var additionalWorkingFolder in AdditionalWorkingFolders)
				{
					_dbContext.AdditionalWorkingFolders.DeleteOnSubmit(additionalWorkingFolder);
				}
				Save();
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(" + projectId + "): Error inserting AdditionalWorkingFolder", ex);
			}
		}

		/// <summary>
		/// Save has no handling of its own, so a direct caller receives any exception from
		/// SubmitChanges.
		/// </summary>
		public void Save()
		{
			_dbContext.SubmitChanges();
		}

	}
}
