/*
 * Runs Dalrafen.SQLUpdate.exe under mono against a local database server and checks its exit
 * codes, its printed output and the rows it leaves behind. One fixture is shared by every test in
 * SqlUpdateTests. It picks a free port, launches the server through SqlServerStandIn.Start, runs
 * setup-local.sh with MONO_REGISTRY_PATH pointed at its own registry folder, then applies
 * Installshield.sql with -F so the version table exists before any test runs. Every tool run goes
 * through Run with that same registry path, so the tool reads what the set-up script wrote. Tests
 * read results back through Scalar, and each writes its scripts into a fresh subfolder of the
 * fixture's temporary folder, which Dispose deletes after stopping the server.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Dalrafen.SQLUpdate.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in and runs 016's set-up script (registry under its own
    /// MONO_REGISTRY_PATH, web.config, SelvaTia database), then creates the Installshield table
    /// with Dalrafen.SQLUpdate -F, as the README's set-up does.
    /// </summary>
    public sealed class SqlUpdateFixture : IDisposable
    {
        /// <summary>
        /// Handle of the database server process, kept so Dispose can pass it to
        /// SqlServerStandIn.Stop.
        /// </summary>
        private readonly Process _server;
        /// <summary>
        /// A Guid-named temporary folder per fixture, holding the registry, the database data, the
        /// web root and every test's script folders, so separate runs do not share files.
        /// </summary>
        internal readonly string Folder = Path.Combine(Path.GetTempPath(), "sqlupdate-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The folder given to setup-local.sh and to every tool run as MONO_REGISTRY_PATH.
        /// </summary>
        internal readonly string Registry;
        internal readonly string ConnectionString;
        /// <summary>
        /// Static, so it is worked out once for all fixtures; it is null when no ancestor of the
        /// test output folder holds Dalrafen.SQLUpdate/setup-local.sh.
        /// </summary>
        internal static readonly string Root = FindRoot();

        public SqlUpdateFixture()
        {
            // Set in the constructor because a field initializer cannot read the instance field
            // Folder.
            Registry = Path.Combine(Folder, "registry");
            // Binding to port 0 makes the OS choose a free loopback port; the listener is stopped
            // at once so the database server can bind that port next.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var data = Path.Combine(Folder, "data");
            Directory.CreateDirectory(data);
            // The server keeps its files in data, inside Folder, so Dispose's delete removes them
            // too.
            _server = SpacePlanning.Tests.SqlServerStandIn.Start(port, data);

            // setup-local.sh receives the port, the data folder and a www folder as quoted
            // arguments, and runs with MONO_REGISTRY_PATH set to Registry, so the settings it
            // writes there are the ones later tool runs read.
            var setup = Run("bash", $"\"{Path.Combine(Root, "Dalrafen.SQLUpdate", "setup-local.sh")}\" {port} \"{data}\" \"{Path.Combine(Folder, "www")}\"", Registry);
            // The combined output becomes the assertion message, so a failed set-up shows its own
            // error text.
            Assert.True(setup.ExitCode == 0, setup.Output);
            // Creates the Installshield table in which -D runs record their versions; the folder
            // tests query it.
            var schema = SqlUpdate("-F", Path.Combine(Root, "Dalrafen.SQLUpdate", "Installshield.sql"));
            Assert.True(schema.ExitCode == 0, schema.Output);
            // Connects to SelvaTia, the database the set-up script prepares, on the port chosen
            // above.
            ConnectionString = $"Data Source=127.0.0.1,{port};Initial Catalog=SelvaTia;User ID=sa;Password=x";
        }

        private static string FindRoot()
        {
            // Climbs from the test binaries' folder one parent at a time; TrimEnd drops a trailing
            // separator, because GetDirectoryName of "a/b/" gives "a/b" rather than "a", and at
            // the filesystem root GetDirectoryName returns null, which ends the loop.
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (root != null && !File.Exists(Path.Combine(root, "Dalrafen.SQLUpdate", "setup-local.sh")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            return root;
        }

        /// <summary>
        /// The tool is expected beside the test assembly; each argument is wrapped in double quotes
        /// so a path with spaces stays one argument.
        /// </summary>
        internal (int ExitCode, string Output) SqlUpdate(params string[] args) =>
            Run("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dalrafen.SQLUpdate.exe") + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")), Registry);

        /// <summary>
        /// Runs a program to completion and returns its exit code with stdout followed by stderr;
        /// registry becomes MONO_REGISTRY_PATH, so a caller can pass another folder, as
        /// MissingIisRoot_ExitsWithThree does.
        /// </summary>
        internal static (int ExitCode, string Output) Run(string program, string arguments, string registry)
        {
            // UseShellExecute must be false both to redirect the streams and to set environment
            // variables.
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (var p = Process.Start(info))
            {
                // stderr is drained on a separate task while stdout is read here; reading them one
                // after the other could block for good if the child filled the pipe nobody was
                // reading.
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                // Called after both reads, so ExitCode is available when the result is built.
                p.WaitForExit();
                // stderr is appended after all of stdout rather than interleaved in time; the
                // tests only search the text with Contains.
                return (p.ExitCode, output + error.Result);
            }
        }

        /// <summary>
        /// Opens a new connection for each call and returns the first column of the first row.
        /// COUNT(*) comes back as a boxed int, which is why the tests compare it with int literals.
        /// </summary>
        internal object Scalar(string sql)
        {
            using (var c = new SqlConnection(ConnectionString))
            {
                c.Open();
                return new SqlCommand(sql, c).ExecuteScalar();
            }
        }

        public void Dispose()
        {
            SpacePlanning.Tests.SqlServerStandIn.Stop(_server);
            // The server is stopped first so its files are released; a delete that still fails
            // with IOException is ignored so cleanup does not fail the run.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// xUnit builds one SqlUpdateFixture for all tests in this class and disposes it after the last
    /// one. The server, the database and the Installshield rows are therefore shared, and the tests
    /// use distinct table names and version folders.
    /// </summary>
    public class SqlUpdateTests : IClassFixture<SqlUpdateFixture>
    {
        private readonly SqlUpdateFixture _f;

        public SqlUpdateTests(SqlUpdateFixture f) { _f = f; }

        /// <summary>
        /// Each test gets a fresh folder under the fixture's Folder, so its scripts and version
        /// subfolders stay apart and are deleted with the fixture.
        /// </summary>
        private string NewFolder()
        {
            var folder = Path.Combine(_f.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void Help_PrintsUsage()
        {
            var r = _f.SqlUpdate("-H");
            Assert.Equal(0, r.ExitCode);
            Assert.Contains("Usage: Dalrafen.SQLUpdate [-F <Filename>] [-D <Folder>]", r.Output);
        }

        [Fact]
        public void UnknownFlag_ExitsWithTwo()
        {
            var r = _f.SqlUpdate("-X", "something");
            Assert.Equal(2, r.ExitCode);
            Assert.Contains("Invalid Arguments???", r.Output);
        }

        [Fact]
        public void MissingIisRoot_ExitsWithThree()
        {
            // Runs the tool directly with a new, empty folder as its registry, so none of the
            // settings written by the set-up script are found; exit code 3 is expected then.
            var r = SqlUpdateFixture.Run("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dalrafen.SQLUpdate.exe") + "\" -F none.sql", NewFolder());
            Assert.Equal(3, r.ExitCode);
            Assert.Contains("Unable to get the IIS Root Folder", r.Output);
        }

        [Fact]
        public void File_RunsTheScript()
        {
            var file = Path.Combine(NewFolder(), "one.sql");
            // Two statements separated by CRLF with no GO between them; the check on the inserted
            // row shows both of them ran.
            File.WriteAllText(file, "CREATE TABLE [dbo].[SingleFile] ([Id] INT NOT NULL, [Name] NVARCHAR(50) NULL)\r\nINSERT INTO [dbo].[SingleFile] ([Id], [Name]) VALUES (1, N'one')\r\n");
            var r = _f.SqlUpdate("-F", file);
            Assert.Equal(0, r.ExitCode);
            Assert.Contains("Success: True", r.Output);
            Assert.Equal("one", _f.Scalar("SELECT [Name] FROM [dbo].[SingleFile] WHERE [Id] = 1"));
        }

        [Fact]
        public void FileAndFolder_RunsTheScriptThenTheVersions()
        {
            var folder = NewFolder();
            var file = Path.Combine(folder, "first.sql");
            // The -F script creates the table that the 30.0 version script inserts into, so this
            // test passes only if -F runs before the folder's versions.
            File.WriteAllText(file, "CREATE TABLE [dbo].[BothOptions] ([Id] INT NOT NULL, [Name] NVARCHAR(50) NULL)");
            Directory.CreateDirectory(Path.Combine(folder, "30.0"));
            File.WriteAllText(Path.Combine(folder, "30.0", "UpdateScript.sql"), "INSERT INTO [dbo].[BothOptions] ([Id], [Name]) VALUES (1, N'folder')");

            var r = _f.SqlUpdate("-F", file, "-D", folder);
            Assert.Equal(0, r.ExitCode);
            // Only the folder's version counts as an update; the -F script is not included in the
            // count.
            Assert.Contains("There were 1 update(s) applied.", r.Output);
            Assert.Equal("folder", _f.Scalar("SELECT [Name] FROM [dbo].[BothOptions] WHERE [Id] = 1"));
            Assert.Equal(1, _f.Scalar("SELECT COUNT(*) FROM [dbo].[Installshield] WHERE [ISSchema] = N'30.0'"));
        }

        [Fact]
        public void Folder_AppliesVersionsInOrderOnceAndRecordsThem()
        {
            var folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "9.0"));
            Directory.CreateDirectory(Path.Combine(folder, "10.0"));
            // notes is not a version number; the count of 2 updates below shows it is not applied.
            Directory.CreateDirectory(Path.Combine(folder, "notes"));
            // Run in alphabetical order, AddRows.sql would come before CoreTables.sql creates the
            // table. The checks below need CoreTables.sql to run first and UpdateScript.sql to run
            // before AddRows.sql, since the row with Id 1 must be 'first'.
            File.WriteAllText(Path.Combine(folder, "9.0", "AddRows.sql"), "INSERT INTO [dbo].[Versioned] ([Name]) VALUES (N'second')");
            File.WriteAllText(Path.Combine(folder, "9.0", "UpdateScript.sql"), "INSERT INTO [dbo].[Versioned] ([Name]) VALUES (N'first')");
            File.WriteAllText(Path.Combine(folder, "9.0", "CoreTables.sql"), "CREATE TABLE [dbo].[Versioned] ([Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY, [Name] NVARCHAR(50) NOT NULL)");
            // 10.0 needs 9.0's table: text order would run it first.
            File.WriteAllText(Path.Combine(folder, "10.0", "UpdateScript.sql"), "ALTER TABLE [dbo].[Versioned] ADD [Code] NVARCHAR(10) NULL\r\nUPDATE [dbo].[Versioned] SET [Code] = N'X'");

            var r = _f.SqlUpdate("-D", folder);
            Assert.Equal(0, r.ExitCode);
            Assert.Contains("There were 2 update(s) applied.", r.Output);
            Assert.Equal("first", _f.Scalar("SELECT [Name] FROM [dbo].[Versioned] WHERE [Id] = 1"));
            // Both rows from 9.0 have Code X, so 10.0's ALTER and UPDATE ran after both inserts.
            Assert.Equal(2, _f.Scalar("SELECT COUNT(*) FROM [dbo].[Versioned] WHERE [Code] = N'X'"));
            Assert.Equal(1, _f.Scalar("SELECT COUNT(*) FROM [dbo].[Installshield] WHERE [ISSchema] = N'9.0'"));
            Assert.Equal(1, _f.Scalar("SELECT COUNT(*) FROM [dbo].[Installshield] WHERE [ISSchema] = N'10.0'"));

            // A second run over the same folder finds 9.0 and 10.0 already in Installshield and
            // applies nothing; the row count staying at 2 shows no insert ran again.
            var again = _f.SqlUpdate("-D", folder);
            Assert.Equal(0, again.ExitCode);
            Assert.Contains("There were 0 update(s) applied.", again.Output);
            Assert.Equal(2, _f.Scalar("SELECT COUNT(*) FROM [dbo].[Versioned]"));
        }

        [Fact]
        public void Folder_FailedScriptLeavesVersionUnrecorded()
        {
            var folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "1.5"));
            // Fails at run time because no such table exists.
            File.WriteAllText(Path.Combine(folder, "1.5", "UpdateScript.sql"), "INSERT INTO [dbo].[NoSuchTable] ([Id]) VALUES (1)");

            var r = _f.SqlUpdate("-D", folder);
            // A failing script still ends with exit code 0; the failure shows only as "Success:
            // False" in the output.
            Assert.Equal(0, r.ExitCode);
            Assert.Contains("Success: False", r.Output);
            Assert.Equal(0, _f.Scalar("SELECT COUNT(*) FROM [dbo].[Installshield] WHERE [ISSchema] = N'1.5'"));
        }
    }
}
