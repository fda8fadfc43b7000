using System.Collections.Generic;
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
