/*
 * Gives the tool tests a SQL Server on a free loopback port with the SelvaTia schema, and runs a
 * tool under Mono with a per-run registry folder and web.config that lead it to that database.
 * PathMigrationTests seeds two projects through RevitDataContext, runs the path migration tool
 * once as a test run and once for real, and reads the results back with plain SQL through Read.
 * Each test builds its own server inside a using block, so its database starts empty and the
 * seeded rows get identities from 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Tests;
using StandIn = SpacePlanning.Tests.SqlServerStandIn;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// Runs the SQL Server stand-in (stubs/SqlServer) on a free port of 127.0.0.1 with an empty
    /// data folder, holding SelvaTia made from the shared mapping; Run starts a tool the way its
    /// host finds the database (the IIS root in the registry, that root's web.config).
    /// </summary>
    public class SqlServerStandIn : IDisposable
    {
        private readonly Process _server;
        public string ConnectionString { get; }

        public SqlServerStandIn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // A data folder unique to each instance keeps the database files of separate servers
            // apart.
            var data = Path.Combine(Path.GetTempPath(), "ToolsTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            _server = StandIn.Start(port, data);
            ConnectionString = $"Server=127.0.0.1,{port};Database=SelvaTia;User Id=sa;Password=x";
            // Builds the tables from the shared mapping before any test writes rows.
            SelvaTiaSchema.Create(ConnectionString);
        }

        /// <summary>
        /// Returns the first column of the first row cast to string, so queries must yield text
        /// (counts and ids are CAST for this); no row gives null, and a NULL value makes the cast
        /// throw.
        /// </summary>
        public string Read(string sql)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                return (string)new SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        public string Run(string exe, string args = "")
        {
            var folder = Path.Combine(Path.GetTempPath(), "ToolsTests" + Guid.NewGuid().ToString("N"));
            // Lays out a registry tree under the run folder for MONO_REGISTRY_PATH, whose inetstp
            // key holds PathWWWRoot set to that same folder.
            var registry = Directory.CreateDirectory(Path.Combine(folder, "registry", "LocalMachine", "software", "microsoft", "inetstp")).FullName;
            File.WriteAllText(Path.Combine(registry, "values.xml"), $"<values><value name=\"PathWWWRoot\" type=\"string\">{folder}</value></values>");
            Directory.CreateDirectory(Path.Combine(folder, "CentralAdministrator"));
            // Under that root the tool finds CentralAdministrator/web.config, whose
            // SelvaTiaConnectionString points at this server.
            File.WriteAllText(Path.Combine(folder, "CentralAdministrator", "web.config"),
                $"<configuration><connectionStrings><add name=\"SelvaTiaConnectionString\" connectionString=\"{ConnectionString}\" /></connectionStrings></configuration>");
            // Runs the exe from the test output folder under mono; args are appended as given, so
            // callers quote paths themselves.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry");
            using (var tool = Process.Start(info))
            {
                // Reading all output before WaitForExit keeps the tool from blocking on a full
                // pipe.
                var output = tool.StandardOutput.ReadToEnd();
                tool.WaitForExit();
                // The run folder is removed before the exit code is checked, so it goes even when
                // the tool fails, and a failure shows the tool's output as the message.
                Directory.Delete(folder, true);
                Assert.True(tool.ExitCode == 0, output);
                return output;
            }
        }

        public void Dispose()
        {
            StandIn.Stop(_server);
        }
    }

    /// <summary>
    /// 013: a project's task targets and file filters are rewritten from the old-to-new path map,
    /// and its working folder is moved with a rescan request.
    /// </summary>
    public class PathMigrationTests
    {
        [Fact]
        public void TheToolRewritesTheProjectsPathsAndSavesItsWorkingFolderButATestRunSavesNothing()
        {
            using (var db = new SqlServerStandIn())
            {
                var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PathMigrationTests" + Guid.NewGuid().ToString("N"))).FullName;
                var map = Path.Combine(folder, "map.txt");
                // Each line maps an old path to a new one, separated by '|'.
                File.WriteAllLines(map, new[] { "/Projects/2019|Archive/2019", "Shared/Lib|Library/Shared" });
                using (var dc = new RevitDataContext(db.ConnectionString))
                {
                    // In this fresh database Tower gets Id 1 and School Id 2, which the SQL below
                    // relies on.
                    var projects = new[] { "Tower", "School" }.Select(n => new Project { Name = n, ExternalId = Guid.NewGuid().ToString(), RevitServerVersion = "File", WorkingFolder = "/old/" + n, Active = true }).ToArray();
                    dc.GetTable<Project>().InsertAllOnSubmit(projects);
                    dc.SubmitChanges();
                    // The index pairs the first target, four paths joined by '|', with Tower and
                    // the second target with School.
                    dc.GetTable<TaskSchedule>().InsertAllOnSubmit(new[] { "Projects/2019/A.rvt|projects/2019/B.rvt|Other/Projects/2019/C.rvt|Shared/Lib/D.rvt", "Projects/2019/E.rvt" }.Select((target, i) =>
                        new TaskSchedule { Name = "Export", TaskType = "Export", Scope = "Project", ScheduleOption = "Daily", Target = target, ProjectId = projects[i].Id, LastModified = DateTime.Now }));
                    // A folder filter on Tower whose text starts with a mapped path.
                    dc.FileFilters.InsertOnSubmit(new FileFilter { ExternalId = Guid.NewGuid().ToString(), ProjectId = projects[0].Id, FilterType = "Folder", Include = true, Text = "Projects/2019/Models" });
                    // PerformBackup writes <Backups Location>\selvatia_<date>.bak.
                    dc.SystemSettings.InsertOnSubmit(new SystemSetting { Name = "Backups Location", Value = Path.Combine(folder, "backups"), DataType = "String" });
                    dc.SubmitChanges();
                }

                // The arguments are the map file, the project id, the new working folder and -T
                // for a test run, which must leave every row as it was.
                db.Run("Dalrafen.PathMigration.exe", $"\"{map}\" 1 /new/Tower -T");
                Assert.Equal("Projects/2019/A.rvt|projects/2019/B.rvt|Other/Projects/2019/C.rvt|Shared/Lib/D.rvt", db.Read("SELECT Target FROM TaskSchedules WHERE ProjectId = 1"));
                Assert.Equal("/old/Tower", db.Read("SELECT WorkingFolder FROM Project WHERE Id = 1"));

                // The same call without -T saves its changes; the temp folder with the map and the
                // backups is deleted after it.
                db.Run("Dalrafen.PathMigration.exe", $"\"{map}\" 1 /new/Tower");
                Directory.Delete(folder, true);

                // Paths are rewritten only where an old path begins them, ignoring case:
                // projects/2019/B.rvt becomes Archive/2019/B.rvt, Other/Projects/2019/C.rvt stays,
                // and the map's leading slash does not stop the match.
                Assert.Equal("Archive/2019/A.rvt|Archive/2019/B.rvt|Other/Projects/2019/C.rvt|Library/Shared/D.rvt", db.Read("SELECT Target FROM TaskSchedules WHERE ProjectId = 1"));
                Assert.Equal("Archive/2019/Models", db.Read("SELECT Text FROM FileFilter WHERE ProjectId = 1"));
                // School's target matches the map too but stays as it was, because only project 1
                // was named.
                Assert.Equal("Projects/2019/E.rvt", db.Read("SELECT Target FROM TaskSchedules WHERE ProjectId = 2"));
                Assert.Equal("/new/Tower", db.Read("SELECT WorkingFolder FROM Project WHERE Id = 1"));
                // One rescan request is queued for the moved project; the concatenation puts its
                // type, status and log into a single string for Read.
                Assert.Equal("MonitoringRescan New Re-scan triggered by changes in path migration tool", db.Read("SELECT ActionType + ' ' + Status + ' ' + Log FROM ServerProcess WHERE ProjectId = 1"));
            }
        }
    }
}
