/*
 * Defines the EF Core context that DatabaseAccess uses. Each instance builds SQL Server options
 * from the connection string passed to it. By EF Core convention, each DbSet property name gives
 * the table that its entity type maps to.
 */
using Dalrafen.UnifiedSyncMigration.Models;
using Microsoft.EntityFrameworkCore;

namespace Dalrafen.UnifiedSyncMigration.Helpers
{
    public static class DatabaseHelper
    {
        public class SelvaTiaContext : DbContext
        {
            public SelvaTiaContext(string connectionString) : base(GetOptions(connectionString))
            {

            }

            private static DbContextOptions GetOptions(string connectionString)
            {
                return new DbContextOptionsBuilder().UseSqlServer(connectionString).Options;
            }

            public DbSet<TaskSchedule> TaskSchedules { get; set; }
            public DbSet<TaskScheduleParameter> TaskScheduleParameter { get; set; }
            public DbSet<TaskActionParameter> TaskActionParameter { get; set; }
            public DbSet<TaskScheduleTimeSummary> TaskScheduleTimeSummary { get; set; }

        }
    }

}
