using Dalrafen.PathMigration.Access;
using Dalrafen.PathMigration.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrafen.PathMigration
{
	class Program
	{
		/// <summary>
		/// Dalrafen.PathMigration &lt;map file&gt; &lt;project id&gt; [new working folder] [-T]
		/// The map file holds one "old path|new path" pair a line; -T is a test run that saves nothing.
		/// Exit codes: 0 ok, 1 database unreachable or saving failed, 2 bad arguments, 3 exception.
		/// </summary>
		static int Main(string[] args)
		{
			var testRun = args.Any(a => a.ToUpper() == "-T");
			args = args.Where(a => a.ToUpper() != "-T").ToArray();
			if (args.Length < 2 || !int.TryParse(args[1], out int projectId))
			{
				Console.WriteLine("Usage: Dalrafen.PathMigration <map file: old path|new path a line> <project id> [new working folder] [-T (test run)]");
				return 2;
			}

			var service = new WindowsServiceController();
			try
			{
				var map = ReadPathMap(args[0]);
				var conn = SQLHelper.FindConnectionString();
				if (!DatabaseAccess.ValidConnectionString(conn))
				{
					Logger.WriteLine("Unable to connect to the database.", ConsoleColor.Red);
					return 1;
				}

				if (!testRun)
				{
					service.Stop();
					DatabaseAccess.PerformBackup(conn);
				}

				Logger.WriteLine("=> Migrating task targets and file filters of project " + projectId);
				if (!DatabaseAccess.UpdateTasksAndFilters(conn, map, projectId, testRun))
				{
					Logger.WriteLine("Unable to save the task targets and file filters.", ConsoleColor.Red);
					return 1;
				}
				Logger.WriteLine("=> Migrating post task actions");
				DatabaseAccess.UpdatePostTaskActions(conn, map, testRun);
				if (args.Length > 2)
				{
					Logger.WriteLine("=> Setting the working folder to " + args[2]);
					DatabaseAccess.UpdateWorkingFolder(conn, args[2], projectId, testRun);
				}
				return 0;
			}
			catch (Exception ex)
			{
				Logger.WriteException("Path migration failed.", ex);
				return 3;
			}
			finally
			{
				if (service.InitialStateOfService.HasValue)
				{
					service.Start();
				}
			}
		}

		/// <summary>
		/// Reads "old|new" lines ("|" can't be part of a path); blank lines are skipped.
		/// </summary>
		internal static Dictionary<string, string> ReadPathMap(string file)
		{
			return File.ReadAllLines(file)
				.Where(line => line.Contains("|"))
				.Select(line => line.Split('|'))
				.ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
		}
	}
}
