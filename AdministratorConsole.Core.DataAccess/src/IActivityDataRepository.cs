/*
 * Declares storage for ActivityItem records: a per-project list read that takes an optional take
 * count, which defaults to null, and a single insert.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IActivityDataRepository
    {
        List<ActivityItem> GetActivityItems(int projectId, int? take = null);
        void Insert(ActivityItem activityItem);
    }
}
