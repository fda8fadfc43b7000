using Dalrafen.PathMigration.Models;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace Dalrafen.PathMigration.Helpers
{
	public static class DatabaseHelper
	{
		/// <summary>
		/// One context per operation; EF Core takes each table name from its DbSet property name.
		/// </summary>
		public class SelvaTiaContext : DbContext
		{
			public SelvaTiaContext(string connectionString) : base(new DbContextOptionsBuilder().UseSqlServer(connectionString).Options)
			{
			}

			public DbSet<CollatedProject> CollatedProject { get; set; }
			public DbSet<TaskSchedule> TaskSchedules { get; set; }
			public DbSet<FileFilter> FileFilter { get; set; }
			public DbSet<TaskActionParameter> TaskActionParameter { get; set; }
			public DbSet<Project> Project { get; set; }
			public DbSet<ServerProcess> ServerProcess { get; set; }
			public DbSet<SystemSetting> SystemSettings { get; set; }

			// SelvaTia has no CollatedProject table: the connection check reads the project ids.
			protected override void OnModelCreating(ModelBuilder modelBuilder)
			{
				modelBuilder.Entity<CollatedProject>().HasNoKey().ToQuery(() => Project.Select(p => new CollatedProject { Id = p.Id }));
			}
		}
	}
}
