using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Dalrafen.UnifiedSyncMigration.Helpers;
using Dalrafen.UnifiedSyncMigration.Models;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// 025: a legacy sync task's parameters become the parameters of a UnifiedSync task.
    /// </summary>
    public class UnifiedSyncMigrationTests
    {
        private static Dictionary<string, string> Convert(string taskType, string target, params (string Name, string Value)[] parameters)
        {
            var task = new TaskSchedule { Id = 7, TaskType = taskType, Target = target };
            var old = parameters.Select(p => new TaskScheduleParameter { TaskScheduleId = 7, Name = p.Name, Value = p.Value }).ToList();
            return TaskConverter.Convert(task, old).ToDictionary(p => p.Name, p => p.Value);
        }

        [Fact]
        public void TheToolReplacesALegacySyncTaskWithAUnifiedSyncTask()
        {
            using (var db = new SqlServerStandIn())
            {
                var master = db.ConnectionString.Replace("Database=SelvaTia", "Database=master");
                var conn = db.ConnectionString.Replace("Database=SelvaTia", "Database=UnifiedSync");
                db.Execute(master, "CREATE DATABASE UnifiedSync");
                db.Execute(conn,
                    "CREATE TABLE TaskSchedules (Id int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(max), Enabled bit NOT NULL DEFAULT 0, TaskType nvarchar(max), Scope nvarchar(max), Target nvarchar(max), " +
                    "ProjectId int NOT NULL, ScheduleOption nvarchar(max), ScheduleTime time, LastRunTime datetime, NextRunTime datetime, ManualLaunchable bit NOT NULL DEFAULT 0, " +
                    "EmailNotification bit NOT NULL DEFAULT 0, AdministratorRequired bit NOT NULL DEFAULT 0, Notes nvarchar(max), Priority int NOT NULL DEFAULT 0, DaysOfWeek nvarchar(max), " +
                    "PostTaskActionType nvarchar(max), OnlyOnChange bit NOT NULL DEFAULT 0, LastModified datetime NOT NULL DEFAULT GETDATE(), TimedScheduleType nvarchar(max), DaysOfMonth nvarchar(max), " +
                    "TaskTemplateId int, IsTemplate bit NOT NULL DEFAULT 0, Starting datetime, SpecificUserCredentials bit NOT NULL DEFAULT 0, Username nvarchar(max), Password nvarchar(max), " +
                    "ManualTarget bit NOT NULL DEFAULT 0, WebTriggerId nvarchar(max), TriggerType nvarchar(max))",
                    "CREATE TABLE TaskScheduleParameter (Id int IDENTITY(1,1) PRIMARY KEY, TaskScheduleId int NOT NULL, Name nvarchar(max), Value nvarchar(max), IsCustomizable bit NOT NULL DEFAULT 0)",
                    "CREATE TABLE TaskActionParameter (Id int IDENTITY(1,1) PRIMARY KEY, TaskScheduleId int NOT NULL, ActionType nvarchar(max), ParameterName nvarchar(max), ParameterValue nvarchar(max))",
                    "CREATE TABLE TaskScheduleTimeSummary (Id int IDENTITY(1,1) PRIMARY KEY, TaskScheduleId int NOT NULL, Target nvarchar(max), TimeToComplete int NOT NULL)",
                    "INSERT INTO TaskSchedules (Name, TaskType, Target, ProjectId) VALUES ('Drive', 'GoogleDriveSync', 'Shared/Project', 5)",
                    "INSERT INTO TaskScheduleParameter (TaskScheduleId, Name, Value) VALUES (1, 'DestinationPath', '/srv/Incoming'), (1, 'SynchronizeOption', 'Download')",
                    "INSERT INTO TaskActionParameter (TaskScheduleId, ActionType, ParameterName, ParameterValue) VALUES (1, 'Email', 'To', 'a@b.c')",
                    "INSERT INTO TaskScheduleTimeSummary (TaskScheduleId, Target, TimeToComplete) VALUES (1, 'Shared/Project', 3)");

                // The tool finds its database through Mono's registry (IIS root) and that root's web.config.
                var folder = Path.Combine(Path.GetTempPath(), "UnifiedSyncTests" + Guid.NewGuid().ToString("N"));
                var registry = Directory.CreateDirectory(Path.Combine(folder, "registry", "LocalMachine", "software", "microsoft", "inetstp")).FullName;
                File.WriteAllText(Path.Combine(registry, "values.xml"), $"<values><value name=\"PathWWWRoot\" type=\"string\">{folder}</value></values>");
                Directory.CreateDirectory(Path.Combine(folder, "CentralAdministrator"));
                File.WriteAllText(Path.Combine(folder, "CentralAdministrator", "web.config"),
                    $"<configuration><connectionStrings><add name=\"SelvaTiaConnectionString\" connectionString=\"{conn}\" /></connectionStrings></configuration>");
                var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dalrafen.UnifiedSyncMigration.exe") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry");
                using (var tool = Process.Start(info))
                {
                    var output = tool.StandardOutput.ReadToEnd();
                    tool.WaitForExit();
                    Assert.True(tool.ExitCode == 0, output);
                }
                Directory.Delete(folder, true);

                var newId = db.Read("SELECT CAST(Id AS nvarchar(10)) FROM TaskSchedules WHERE TaskType = 'UnifiedSync' AND Name = 'Drive'", conn);
                Assert.Equal("0", db.Read("SELECT CAST(COUNT(*) AS nvarchar(10)) FROM TaskSchedules WHERE Id = 1", conn));
                Assert.Equal("0", db.Read("SELECT CAST((SELECT COUNT(*) FROM TaskScheduleParameter WHERE TaskScheduleId = 1) + (SELECT COUNT(*) FROM TaskActionParameter) + (SELECT COUNT(*) FROM TaskScheduleTimeSummary) AS nvarchar(10))", conn));
                Assert.Equal("GoogleDrive", db.Read($"SELECT Value FROM TaskScheduleParameter WHERE TaskScheduleId = {newId} AND Name = 'ProviderType1'", conn));
                Assert.Equal("{\"networkPath\":\"/srv/Incoming\"}", db.Read($"SELECT Value FROM TaskScheduleParameter WHERE TaskScheduleId = {newId} AND Name = 'Provider2'", conn));
                Assert.Equal("Download", db.Read($"SELECT Value FROM TaskScheduleParameter WHERE TaskScheduleId = {newId} AND Name = 'Direction'", conn));
            }
        }

        [Fact]
        public void GoogleDriveSyncBecomesAGoogleDriveToNetworkUnifiedSync()
        {
            var converted = Convert("GoogleDriveSync", @"\\srv\share\Project",
                ("GoogleDriveFolder", "Shared/Project"), ("GoogleDriveFolderType", "shared"),
                ("DestinationPath", @"\\srv\share\Project\Incoming"), ("SynchronizeOption", "Download"),
                ("CreateSubfolders", "True"), ("DateFilter", "True"), ("NumberofDays", "5"), ("FileWildcards", "*.rvt"));

            Assert.Equal("GoogleDrive", converted["ProviderType1"]);
            Assert.Equal("{\"googleDriveFolder\":\"Shared/Project\",\"googleDriveFolderType\":\"shared\"}", converted["Provider1"]);
            Assert.Equal("Network", converted["ProviderType2"]);
            Assert.Equal("{\"networkPath\":\"\\\\\\\\srv\\\\share\\\\Project\\\\Incoming\"}", converted["Provider2"]);
            Assert.Equal("Download", converted["Direction"]);
            Assert.Equal("True", converted["CreateFolders"]);
            Assert.Equal("True", converted["FilterByDate"]);
            Assert.Equal("5", converted["ModifiedinLastXDays"]);
            Assert.Equal("*.rvt", converted["FileWildcards"]);
        }

        [Fact]
        public void ATaskTakesNothingFromTheTaskConvertedBeforeIt()
        {
            Convert("ProjectWiseDownload", @"pw:\\Dalrafen\Documents\A", ("VersionedFile", "True"), ("PropagateDelete", "True"));
            var converted = Convert("ProjectWiseDownload", @"pw:\\Dalrafen\Documents\B");

            Assert.Equal("ProjectWise", converted["ProviderType1"]);
            Assert.Equal("{\"projectwisePath\":\"pw:\\\\\\\\Dalrafen\\\\Documents\\\\B\",\"versionFile\":null}", converted["Provider1"]);
            Assert.False(converted.ContainsKey("PropagateDelete"));
        }
    }
}
