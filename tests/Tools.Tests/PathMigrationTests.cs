using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using StandIn = SpacePlanning.Tests.SqlServerStandIn;
using Dalrafen.PathMigration.Access;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// Runs the SQL Server stand-in (stubs/SqlServer) on a free port of
    /// 127.0.0.1 with an empty data folder, and makes a database holding the rows the path
    /// migration rewrites.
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
            var data = Path.Combine(Path.GetTempPath(), "PathMigrationTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            _server = StandIn.Start(port, data);

            Execute($"Server=127.0.0.1,{port};Database=master;User Id=sa;Password=x", "CREATE DATABASE SelvaTia");
            ConnectionString = $"Server=127.0.0.1,{port};Database=SelvaTia;User Id=sa;Password=x";
            Execute(ConnectionString,
                "CREATE TABLE TaskSchedules (Id int IDENTITY(1,1) PRIMARY KEY, Target nvarchar(max), ProjectId int NOT NULL)",
                "CREATE TABLE FileFilter (Id int IDENTITY(1,1) PRIMARY KEY, Text nvarchar(max), ProjectId int NOT NULL)");
        }

        public void Execute(string connectionString, params string[] statements)
        {
            using (var conn = new SqlConnection(connectionString))
            {
                conn.Open();
                foreach (var sql in statements)
                {
                    new SqlCommand(sql, conn).ExecuteNonQuery();
                }
            }
        }

        public string Read(string sql, string connectionString = null)
        {
            using (var conn = new SqlConnection(connectionString ?? ConnectionString))
            {
                conn.Open();
                return (string)new SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        public void Dispose()
        {
            StandIn.Stop(_server);
        }
    }

    /// <summary>
    /// 013: a project's task targets and file filters are rewritten from the old-to-new path map.
    /// </summary>
    public class PathMigrationTests : IClassFixture<SqlServerStandIn>
    {
        private readonly SqlServerStandIn _db;
        private readonly Dictionary<string, string> _map = new Dictionary<string, string> { { "/Projects/2019", "Archive/2019" } };

        public PathMigrationTests(SqlServerStandIn db)
        {
            _db = db;
            _db.Execute(_db.ConnectionString, "DELETE FROM TaskSchedules", "DELETE FROM FileFilter",
                "INSERT INTO TaskSchedules (Target, ProjectId) VALUES ('Projects/2019/A.rvt|projects/2019/B.rvt|Other/Projects/2019/C.rvt', 5)",
                "INSERT INTO TaskSchedules (Target, ProjectId) VALUES ('Projects/2019/D.rvt', 6)",
                "INSERT INTO FileFilter (Text, ProjectId) VALUES ('Projects/2019/Models', 5)");
        }

        [Fact]
        public void RewritesThePathsThatStartWithAnOldPathInTheProjectOnly()
        {
            Assert.True(DatabaseAccess.UpdateTasksAndFilters(_db.ConnectionString, _map, 5, false));

            Assert.Equal("Archive/2019/A.rvt|Archive/2019/B.rvt|Other/Projects/2019/C.rvt", _db.Read("SELECT Target FROM TaskSchedules WHERE ProjectId = 5"));
            Assert.Equal("Archive/2019/Models", _db.Read("SELECT Text FROM FileFilter WHERE ProjectId = 5"));
            Assert.Equal("Projects/2019/D.rvt", _db.Read("SELECT Target FROM TaskSchedules WHERE ProjectId = 6"));
        }

        [Fact]
        public void ATestRunSavesNothing()
        {
            Assert.True(DatabaseAccess.UpdateTasksAndFilters(_db.ConnectionString, _map, 5, true));

            Assert.Equal("Projects/2019/A.rvt|projects/2019/B.rvt|Other/Projects/2019/C.rvt", _db.Read("SELECT Target FROM TaskSchedules WHERE ProjectId = 5"));
        }
    }
}
