/*
 * Keeps the named browse location settings, which are read one by one or all together and written
 * or removed as a whole set. Insert queues the whole list before a single Save, and Delete does
 * the same with every stored row. Both report success as a bool and log failures.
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
	public class BrowseLocationSettingDataRepository : IBrowseLocationSettingDataRepository
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IRevitDataContext _dbContext;

		public BrowseLocationSettingDataRepository(string connectionString)
		{
			_dbContext = new RevitDataContext(connectionString);
		}

		public BrowseLocationSettingDataRepository(IRevitDataContext context)
		{
			_dbContext = context;
		}

		public IList<BrowseLocationSetting> GetAll()
		{
			try
			{
				return _dbContext.BrowseLocationSettings.ToList();
			}
			catch (Exception ex)
			{
				_Log.Error("GetAll(): An exception occured retrieving BrowseLocationSettings", ex);
				return new List<BrowseLocationSetting>();
			}
		}

		/// <summary>
		/// Name must match exactly; the first matching row is returned. The result is null both
		/// when nothing matches and when the query throws.
		/// </summary>
		public BrowseLocationSetting Get(string name)
		{
			try
			{
				return _dbContext.BrowseLocationSettings.FirstOrDefault(bls => bls.Name == name);
			}
			catch (Exception ex)
			{
				_Log.Error("Get(" + name + "): An exception occured retrieving BrowseLocationSetting", ex);
				return null;
			}
		}

		/// <summary>
		/// All items go out in one submission. An empty list still calls Save and returns true. An
		/// exception from queuing or saving is logged and gives false.
		/// </summary>
		public bool Insert(IList<BrowseLocationSetting> browseLocationSettings)
		{
			try
			{
				foreach (var browseLocationSetting in browseLocationSettings)
				{
					_dbContext.BrowseLocationSettings.InsertOnSubmit(browseLocationSetting);
				}
				Save();
				return true;
			}
			catch (Exception ex)
			{
				_Log.Error("Insert(): An exception occured inserting BrowseLocationSettings", ex);
				return false;
			}
		}

		/// <summary>
		/// GetAll returns an empty list rather than null when its query fails. In that case this
		/// method queues nothing, saves, and still returns true.
		/// </summary>
		public bool Delete()
		{
			IList<BrowseLocationSetting> browseLocationSettings = GetAll();
			if (browseLocationSettings != null)
			{
				try
				{
					foreach (var browseLocationSetting in browseLocationSettings)
					{
						_dbContext.BrowseLocationSettings.DeleteOnSubmit(browseLocationSetting);
					}
					Save();
					return true;
				}
				catch (Exception ex)
				{
					_Log.Error("Delete(): An exception occured deleting BrowseLocationSettings", ex);
					return false;
				}
			}
			else
			{
				_Log.Error("Delete(): An exception occured finding BrowseLocationSettings");
				return false;
			}
		}

		/// <summary>
		/// No exception handling here; Insert and Delete catch what SubmitChanges throws.
		/// </summary>
		public void Save()
		{
			_dbContext.SubmitChanges();
		}
	}
}
