/*
 * Stores string values under string keys in the KeyValueStores table, through one data context
 * held by the instance. Upsert commits each change at once through Save and stamps DateLastUpdated
 * in UTC. Get can use that stamp to hide rows older than a caller's cutoff. Both methods log
 * failures and return null, so null from Get can mean a missing row, a stale row or a failed
 * query.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
	public class KeyValueStoreRepository : IKeyValueStoreRepository
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private IRevitDataContext _dbContext;
		private string _databaseConnectionString;

		public KeyValueStoreRepository(string databaseConnectionString)
		{
			_dbContext = new RevitDataContext(databaseConnectionString);
			_databaseConnectionString = databaseConnectionString;
		}

		public KeyValueStoreRepository(IRevitDataContext context)
		{
			this._dbContext = context;
		}

		public KeyValueStore Get(string key, DateTime? since = null)
		{
			try
			{
				var foundRow = this._dbContext.KeyValueStores.FirstOrDefault(kv => kv.Key == key);
				if (since != null && foundRow != null)
				{
					var lastUpdated = foundRow.DateLastUpdated;
					var sinceParam = since;
					// Only strictly older rows give null; a row stamped exactly at since is
					// returned, and a row stamped one hour before since is hidden. Pass since in
					// UTC to match what Upsert writes.
					if (lastUpdated < sinceParam) return null;
				}

				return foundRow;
			}
			catch (Exception ex)
			{
				_Log.Error($"Get({key}): An exception occured retrieving Sync Task History.", ex);
				return null;
			}
		}

		public KeyValueStore Upsert(string key, string value)
		{
			try
			{
				var foundRow = this._dbContext.KeyValueStores.FirstOrDefault(kv => kv.Key == key);
				if (foundRow != null)
				{
					foundRow.Value = value;
					// UtcNow here and in the insert branch below is the stamp Get compares since
					// against.
					foundRow.DateLastUpdated = DateTime.UtcNow;
					this.Save();

					return foundRow;
				}

				var dateParam = DateTime.UtcNow;
				foundRow = new KeyValueStore
				{
					Key = key,
					Value = value,
					DateLastUpdated = dateParam
				};

				this._dbContext.KeyValueStores.InsertOnSubmit(foundRow);
				try
				{
					this.Save();
				}
				catch
				{
					this._dbContext.KeyValueStores.DeleteOnSubmit(foundRow);
					throw;
				}

				return foundRow;
			}
			catch (Exception ex)
			{
				// Returns null on failure; a row queued by InsertOnSubmit is withdrawn from the
				// shared context so the next Save does not resubmit it.
				_Log.Error($"Upsert({key}): An exception occured updating Sync Task History.", ex);
				return null;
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
				throw ex;
			}
		}
	}
}
