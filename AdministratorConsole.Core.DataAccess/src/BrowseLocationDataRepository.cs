/*
 * Provides create, read, update and delete access to browse locations through one data context.
 * Update and Delete first load the row with Get and then change or remove that tracked object
 * before calling Save. They report the outcome as a bool instead of throwing. Reads and Insert log
 * failures and return an empty list or null.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
	public class BrowseLocationDataRepository : IBrowseLocationDataRepository
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IRevitDataContext _dbContext;

		public BrowseLocationDataRepository(string connectionString)
		{
			_dbContext = new RevitDataContext(connectionString);
		}

		public BrowseLocationDataRepository(IRevitDataContext context)
		{
			_dbContext = context;
		}

		public IList<BrowseLocation> GetAll()
		{
			try
			{
				return _dbContext.BrowseLocations.ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("GetAll(): An exception occured retrieving BrowseLocations", ex);
				return new List<BrowseLocation>();
			}
		}

		/// <summary>
		/// An exception is logged and gives null. This includes the one SingleOrDefault raises when
		/// more than one row has the id, so a null result covers three cases: not found, duplicates
		/// and a failed query.
		/// </summary>
		public BrowseLocation Get(int browseLocationId)
		{
			try
			{
				return _dbContext.BrowseLocations.SingleOrDefault(bl => bl.Id == browseLocationId);
			}
			catch (Exception ex)
			{
				_Log.Error("Get(" + browseLocationId + "): An exception occured retrieving BrowseLocation", ex);
				return null;
			}
		}

		public BrowseLocation Insert(BrowseLocation browseLocation)
		{
			try
			{
				_dbContext.BrowseLocations.InsertOnSubmit(browseLocation);
				Save();
				return browseLocation;
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(): An exception occured inserting BrowseLocation", ex);
				return null;
			}
		}

		/// <summary>
		/// The loaded object is tracked by the context, so assigning Name and Path and then saving
		/// writes them back. The result is false when the row is missing or the save throws. After
		/// a failed save, the new values stay on the tracked object.
		/// </summary>
		public bool Update(int browseLocationId, string name, string path)
		{
			BrowseLocation browseLocation = Get(browseLocationId);
			if (browseLocation != null)
			{
				try
				{
					browseLocation.Name = name;
					browseLocation.Path = path;
					Save();
					return true;
				}
				catch (Exception ex)
				{
					_Log.Error("Update(" + browseLocationId + "): An exception occured updating BrowseLocation", ex);
					return false;
				}
			}
			else
			{
				_Log.Error("Update(" + browseLocationId + "): An exception occured finding BrowseLocation");
				return false;
			}
		}

		/// <summary>
		/// Returns true only after the deletion has been submitted, and false when the row cannot
		/// be found or the submission fails.
		/// </summary>
		public bool Delete(int browseLocationId)
		{
			BrowseLocation browseLocation = Get(browseLocationId);
			if (browseLocation != null)
			{
				try
				{
					_dbContext.BrowseLocations.DeleteOnSubmit(browseLocation);
					Save();
					return true;
				}
				catch (Exception ex)
				{
					_Log.Error("Delete(" + browseLocationId + "): An exception occured deleting BrowseLocation", ex);
					return false;
				}
			}
			else
			{
				_Log.Error("Delete(" + browseLocationId + "): An exception occured finding BrowseLocation");
				return false;
			}
		}

		/// <summary>
		/// Exceptions from SubmitChanges pass to the caller; Update and Delete catch them.
		/// </summary>
		public void Save()
		{
			_dbContext.SubmitChanges();
		}
	}
}
