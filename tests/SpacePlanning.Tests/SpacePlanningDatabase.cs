using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using Dapper;
using Xunit;

namespace SpacePlanning.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in, gives it the core tables the space planning scripts rest on
    /// (Project, SettingCategories, SystemSettings, ProjectSettingCategory, ProjectSetting), then runs the plug-in's own DbUp scripts: the main
    /// database's (DBUpgrade) and one project's (SetupService).
    /// </summary>
    public class SpacePlanningDatabase : IDisposable
    {
        public const int ProjectId = 1;
        public const int OtherProjectId = 2;
        public const string ProjectDatabaseName = "SpacePlanningProject";

        private readonly Process _server;
        private readonly string _dataFolder;

        public SpacePlanningDatabase()
        {
            _dataFolder = Path.Combine(Path.GetTempPath(), "spaceplanning-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataFolder);
            var port = FreePort();
            _server = SqlServerStandIn.Start(port, _dataFolder);

            try
            {
                var server = $"Data Source=127.0.0.1,{port};User ID=sa;Password=sa;Connect Timeout=30;";
                DatabaseConnectionStrings.DatabaseConnectionString = server + "Initial Catalog=SelvaTia;";
                DatabaseConnectionStrings.ProjectConnectionString = server + "Initial Catalog=[DatabaseName];";

                using (var master = new SqlConnection(server + "Initial Catalog=master;"))
                {
                    master.Open();
                    master.Execute("CREATE DATABASE SelvaTia");
                    master.Execute("CREATE DATABASE " + ProjectDatabaseName);
                }

                using (var c = new SqlConnection(DatabaseConnectionStrings.DatabaseConnectionString))
                {
                    c.Open();
                    c.Execute(@"CREATE TABLE Project (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, ExternalId NVARCHAR(50) NOT NULL,
                                    Name NVARCHAR(250) NOT NULL, ProjectDatabase NVARCHAR(250) NULL)");
                    c.Execute(@"CREATE TABLE SettingCategories (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, Name NVARCHAR(100) NOT NULL,
                                    Description NVARCHAR(MAX) NULL, SortOrder INT NULL, Visible BIT NOT NULL, IsPluginCategory BIT NOT NULL)");
                    c.Execute(@"CREATE TABLE ProjectSettingCategory (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, Name NVARCHAR(250) NOT NULL)");
                    c.Execute(@"CREATE TABLE ProjectSetting (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, ProjectId INT NOT NULL, CategoryId INT NOT NULL,
                                    Name NVARCHAR(250) NOT NULL, Value NVARCHAR(MAX) NULL)");
                    c.Execute(@"CREATE TABLE SystemSettings (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, Name NVARCHAR(100) NOT NULL,
                                    Value NVARCHAR(MAX) NOT NULL, DataType NVARCHAR(50) NOT NULL, Description NVARCHAR(500) NULL,
                                    SortOrder TINYINT NULL, CategoryId INT NULL, Range NVARCHAR(MAX) NULL)");
                    c.Execute("INSERT INTO Project (ExternalId, Name, ProjectDatabase) VALUES (@ExternalId, @Name, @ProjectDatabase)",
                        new[]
                        {
                            new { ExternalId = Guid.NewGuid().ToString(), Name = "Space Planning Project", ProjectDatabase = ProjectDatabaseName },
                            new { ExternalId = Guid.NewGuid().ToString(), Name = "Other Project", ProjectDatabase = "OtherProject" }
                        });
                }

                DBUpgrade.Upgrade();
                new SetupService().InitializeProjectSpacePlanning(ProjectDatabaseName, ProjectId);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public static string NewId() => Guid.NewGuid().ToString();

        /// <summary>Runs a statement on the main database.</summary>
        public void Execute(string sql, object param)
        {
            using (var c = new SqlConnection(DatabaseConnectionStrings.DatabaseConnectionString))
            {
                c.Open();
                c.Execute(sql, param);
            }
        }

        public string ProjectDatabase => DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", ProjectDatabaseName);

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            SqlServerStandIn.Stop(_server);
            try { Directory.Delete(_dataFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("SpacePlanning")]
    public class SpacePlanningCollection : ICollectionFixture<SpacePlanningDatabase> { }
}
