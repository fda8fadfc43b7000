/*
 * Reads and writes project activity records through a data context that is either built from a
 * connection string or passed in. Reads return lists with the newest entries first. Inserts are
 * submitted at once, and any failure is logged instead of thrown.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
	public class ActivityDataRepository : IActivityDataRepository
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Every method of this instance works on this one context, so its pending changes and
		/// tracked objects are shared between calls.
		/// </summary>
		private IRevitDataContext _dbContext;

		public ActivityDataRepository(string connectionString)
		{
			_dbContext = new RevitDataContext(connectionString);
		}

		public ActivityDataRepository(IRevitDataContext context)
		{
			_dbContext = context;
		}

		/// <summary>
		/// Rows are filtered by project and sorted by DateStamp, newest first, before take is
		/// applied, so take keeps the most recent entries; with take 5 and 12 matching rows, the
		/// five newest come back. A null take returns every matching row.
		/// </summary>
		public List<ActivityItem> GetActivityItems(int projectId, int? take = null)
		{
			if (take != null)
			{
				return _dbContext.ActivityItems
					.Where(a => a.ProjectId == projectId)
					.OrderByDescending(a => a.DateStamp)
					.Take((int)take)
					.ToList();
			}
			else
			{
				return _dbContext.ActivityItems
					.Where(a => a.ProjectId == projectId)
					.OrderByDescending(a => a.DateStamp)
					.ToList();
			}
		}

		/// <summary>
		/// The exception is swallowed, so a caller gets no signal that the row was not saved.
		/// </summary>
		public void Insert(ActivityItem activityItem)
		{
			try
			{
				_dbContext.ActivityItems.InsertOnSubmit(activityItem);
				_dbContext.SubmitChanges();
			}
			catch (System.Exception exc)
			{
				_Log.Error("Insert(): Error inserting activity item", exc);
			}
		}
	}
}
