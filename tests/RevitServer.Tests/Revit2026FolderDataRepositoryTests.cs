/*
 * Exercises Revit2026FolderDataRepository against AdminServiceFake, a recording fake of the admin
 * service, together with a database whose settings point the repository at that fake. Each test
 * seeds the fake's Folders, Histories or Directories maps, which are keyed by slash-separated
 * server paths. It then calls one repository method, using paths that may mix '#' and '/', and
 * checks both the returned model and the fake's Calls log. Each log entry is an operation name
 * followed by its arguments joined by '|'. Setting FaultMessage makes the fake answer with that
 * fault, and FailuresLeft makes it fail for that many calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.ProjectType.RevitServer.DataAccess;
using AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026;
using Dalrafen.Tasks.Helpers;
using Xunit;

namespace RevitServer.Tests
{
    /// <summary>
    /// Joins the RevitServer collection, so xUnit hands every test the single shared
    /// RevitServerFixture and runs this collection's tests one at a time rather than in parallel.
    /// </summary>
    [Collection("RevitServer")]
    public class Revit2026FolderDataRepositoryTests
    {
        private readonly RevitServerFixture _fixture;
        /// <summary>
        /// The fake outlives each test; the Calls assertions rely on the reset in the constructor
        /// having emptied its log.
        /// </summary>
        private readonly AdminServiceFake _server;
        /// <summary>
        /// A folder unique to this test instance that ends in a directory separator, so tests
        /// append relative paths such as "Projects/Tower/Old" straight onto it.
        /// </summary>
        private readonly string _artifacts;

        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each one;
        /// otherwise the calls, seeded entries, fault and failure count left by the previous test
        /// would leak into lookups and Calls assertions.
        /// </summary>
        public Revit2026FolderDataRepositoryTests(RevitServerFixture fixture)
        {
            _fixture = fixture;
            _server = fixture.Server;
            _server.Calls.Clear();
            _server.Folders.Clear();
            _server.Histories.Clear();
            _server.Directories.Clear();
            _server.FaultMessage = null;
            _server.FailuresLeft = 0;
            _artifacts = fixture.NewArtifactFolder();
        }

        /// <summary>The repository bound to a local project (one not marked "remote").</summary>
        private Revit2026FolderDataRepository LocalRepository(string connectionString = null)
        {
            var repository = new Revit2026FolderDataRepository();
            // RevitServerVersion "2026" rather than "Remote" makes this a local project.
            // Initialize reads its settings from the given connection string, so passing
            // SecureConnectionString switches the same project to secure requests.
            repository.Initialize(new Project { Name = "Tower", RevitServerVersion = "2026", WorkingFolder = @"C:\Work" }, new List<ProjectPluginSettingValue>(), _artifacts, connectionString ?? _fixture.ConnectionString);
            return repository;
        }

        /// <summary>
        /// Composes the container from the directory of the repository's assembly and resolves
        /// IFolderDataRepository by the contract name "2026dataaccess"; the instance must be this
        /// concrete type and also an IRevitFolderDataRepository.
        /// </summary>
        [Fact]
        public void TheConsolesCatalogOfThePluginFolderFindsTheRepositoryUnder2026dataaccess()
        {
            Bootstrapper.Compose(new[] { Path.GetDirectoryName(typeof(Revit2026FolderDataRepository).Assembly.Location) });

            var repository = Bootstrapper.GetInstance<IFolderDataRepository>("2026dataaccess");

            Assert.IsType<Revit2026FolderDataRepository>(repository);
            Assert.IsAssignableFrom<IRevitFolderDataRepository>(repository);
        }

        [Fact]
        public void LocalProjectCallsTheLocalRevitServerAsThisMachineWithTheHashedToken()
        {
            _server.Directories["Projects/Tower"] = new DirectoryData { FolderCount = 1 };

            // The '#'-separated path with a trailing separator reaches the server as
            // "Projects/Tower", and a seeded DirectoryData entry is enough for true.
            Assert.True(LocalRepository().DirectoryExists("Projects#Tower#"));

            Assert.Equal(new[] { "DirectoryData Projects/Tower" }, _server.Calls);
            // A local project reports this machine's name as the executing server and, as its
            // token, the EncryptionHelper.Hash of the configured credential pair.
            Assert.Equal(Environment.MachineName, _server.ExecutingServer);
            Assert.Equal(EncryptionHelper.Hash("PASSWORD_PLACEHOLDER", "SALT_PLACEHOLDER"), _server.TokenName);
        }

        [Fact]
        public void RemoteProjectCallsTheServerOfItsWorkingFolderOverPlainHttp()
        {
            _server.Directories["Projects/Tower"] = new DirectoryData();
            var repository = new Revit2026FolderDataRepository();
            // The secure settings would send a local project over https; a remote one keeps http.
            repository.Initialize(new Project { Name = "Tower", RevitServerVersion = "Remote", WorkingFolder = $"RSN://{_server.Address}/Projects/Tower" }, new List<ProjectPluginSettingValue>(), _artifacts, _fixture.SecureConnectionString);

            Assert.True(repository.DirectoryExists("Projects/Tower"));

            Assert.Equal(_server.Address, _server.ExecutingServer);
        }

        [Fact]
        public void UseSecureRequestsSendsALocalProjectOverHttps()
        {
            _server.Directories["Projects/Tower"] = new DirectoryData();

            // With the secure settings the repository reports false and the fake logs no call,
            // which this test reads as the request having gone over https.
            Assert.False(LocalRepository(_fixture.SecureConnectionString).DirectoryExists("Projects/Tower"));

            Assert.Empty(_server.Calls);
        }

        [Fact]
        public void GetDirectoryContentsMapsFoldersModelsAndLocks()
        {
            // The lock time is UTC and the final check converts the result back with
            // ToUniversalTime, so it holds whether the mapped Created stays in UTC or is turned
            // into local time.
            var lockTime = new DateTime(2026, 5, 3, 10, 0, 0, DateTimeKind.Utc);
            _server.Folders["Projects/Tower"] = new FolderContents
            {
                Folders = new[]
                {
                    new FolderData { Name = "Arch", LockState = LockState.HasLockedAncestor, HasContents = true },
                    new FolderData { Name = "Struct", LockState = LockState.Unlocking },
                },
                Models = new[]
                {
                    new ModelData { Name = "Tower.rvt", LockState = LockState.Locking, ModelLocksInProgress = new[] { new ModelLockData { UserName = "amy", ModelPath = @"Projects\Tower\Tower.rvt", ModelLockType = ModelLockType.Permissions, ModelLockOptions = ModelLockOptions.Write, TimeStamp = lockTime } } },
                    new ModelData { Name = "Site.rvt", LockState = LockState.HasLockedDescendent },
                },
            };

            // The mixed path "Projects#Tower/" is normalized to "Projects/Tower" for the single
            // Contents call, and the returned folder takes its name from the first argument.
            RevitFolder folder = LocalRepository().GetDirectoryContents("Tower", "Projects#Tower/");

            Assert.Equal("Contents Projects/Tower", _server.Calls.Single());
            Assert.Equal("Tower", folder.Name);
            // Folder lock states collapse into RevitLockStatus: HasLockedAncestor becomes
            // ContainsLockedItems and the transitional Unlocking counts as Unlocked. Each child
            // path is the parent path plus '/' plus its name, and HasContents is copied through.
            Assert.Equal(new[] { "Arch Projects/Tower/Arch ContainsLockedItems True", "Struct Projects/Tower/Struct Unlocked False" },
                folder.RevitFolders.Select(f => $"{f.Name} {f.Path} {f.LockStatus} {f.HasContents}"));
            Assert.Equal(new[] { $"Tower.rvt RSN://{Environment.MachineName}/Projects/Tower/Tower.rvt Projects/Tower/Tower.rvt Locked", $"Site.rvt RSN://{Environment.MachineName}/Projects/Tower/Site.rvt Projects/Tower/Site.rvt ContainsLockedItems" },
                folder.RevitFiles.Select(f => $"{f.Name} {f.ExternalPath} {f.RelativePath} {f.LockStatus}"));
            RevitFileLock fileLock = folder.RevitFiles[0].FileLocks.Single();
            // Each ModelLockData becomes a RevitFileLock; its backslash model path comes back with
            // forward slashes, and the lock type and options keep their enum names.
            Assert.Equal("amy Projects/Tower/Tower.rvt Permissions Write", $"{fileLock.Username} {fileLock.ModelPath} {fileLock.Type} {fileLock.Access}");
            Assert.Equal(lockTime, fileLock.Created.ToUniversalTime());
        }

        [Fact]
        public void GetDirectoryContentsOfTheRootStartsPathsWithASlashAndAFaultGivesNoChildren()
        {
            // The root of the server is the entry keyed by the empty path.
            _server.Folders[""] = new FolderContents { Folders = new[] { new FolderData { Name = "Projects" } }, Models = new ModelData[0] };
            var repository = LocalRepository();

            // Under an empty parent path the child path is "/" plus the name, not the bare name.
            Assert.Equal("/Projects", repository.GetDirectoryContents("", "").RevitFolders.Single().Path);

            _server.FaultMessage = "Access denied.";
            // Under a fault the method does not throw; it returns a folder carrying the requested
            // name and an empty child list.
            RevitFolder faulted = repository.GetDirectoryContents("Root", "");
            Assert.Equal("Root", faulted.Name);
            Assert.Empty(faulted.RevitFolders);
        }

        [Fact]
        public void GetDirectoryDetailsListsTheParentAndPicksTheFolderByName()
        {
            // Two siblings differ only in case, and the expected Locked/True details come from the
            // second one, so the name match respects case.
            _server.Folders["Projects/Tower"] = new FolderContents { Folders = new[] { new FolderData { Name = "arch", LockState = LockState.Unlocked }, new FolderData { Name = "Arch", LockState = LockState.Locked, HasContents = true } }, Models = new ModelData[0] };
            _server.Folders[""] = new FolderContents { Folders = new[] { new FolderData { Name = "Projects", LockState = LockState.HasLockedDescendent } }, Models = new ModelData[0] };
            var repository = LocalRepository();

            // GetDirectoryDetails splits off the last segment and lists only the parent:
            // "Projects#Tower#Arch#" lists "Projects/Tower" and picks "Arch", while "Projects"
            // lists the root under the empty path.
            RevitFolder folder = repository.GetDirectoryDetails("Projects#Tower#Arch#");
            RevitFolder root = repository.GetDirectoryDetails("Projects");

            Assert.Equal("Arch Projects/Tower/Arch Locked True", $"{folder.Name} {folder.Path} {folder.LockStatus} {folder.HasContents}");
            // A root-level folder's path here is its bare name "Projects", unlike the "/Projects"
            // child path that GetDirectoryContents builds for the root.
            Assert.Equal("Projects Projects ContainsLockedItems", $"{root.Name} {root.Path} {root.LockStatus}");
            // A name missing from the parent listing gives null, though the parent is still
            // fetched, as the third Calls entry shows.
            Assert.Null(repository.GetDirectoryDetails("Projects/Tower/Civil"));
            Assert.Equal(new[] { "Contents Projects/Tower", "Contents ", "Contents Projects/Tower" }, _server.Calls);
        }

        [Fact]
        public void GetFileDetailsTakesTheNewestVersionAsLastUpdateAndTheOldestAsCreation()
        {
            // The items are out of list order (versions 1, 3, 2), so the assertions can tell
            // ordering by Date apart from position in the list.
            _server.Histories["Projects/Tower/Tower.rvt"] = new ModelHistoryData
            {
                Items = new[]
                {
                    new ModelHistoryItem { VersionNumber = 1, Date = new DateTime(2026, 5, 1), User = "amy", ModelSize = 100, SupportSize = 10, Comment = "first" },
                    new ModelHistoryItem { VersionNumber = 3, Date = new DateTime(2026, 5, 3), User = "bob", ModelSize = 300, SupportSize = 30, Comment = "third" },
                    new ModelHistoryItem { VersionNumber = 2, Date = new DateTime(2026, 5, 2), User = "cy", ModelSize = 200, SupportSize = 20, Comment = "second" },
                },
            };
            var repository = LocalRepository();

            RevitFile file = repository.GetFileDetails("", "Projects#Tower#Tower.rvt");

            Assert.True(file.FileFound);
            Assert.True(file.HistoryFound);
            Assert.Equal("Projects/Tower/Tower.rvt", file.FolderPath);
            // LastUpdated, its user, the sizes 300 and 30 and the comment all come from the item
            // with the latest Date. DateCreated and its user come from the item with the earliest
            // Date.
            Assert.Equal(new DateTime(2026, 5, 3), file.LastUpdated);
            Assert.Equal("bob", file.LastUpdatedBy);
            Assert.Equal(new DateTime(2026, 5, 1), file.DateCreated);
            Assert.Equal("amy", file.CreatedBy);
            Assert.Equal("300 30 third", $"{file.ModelSize} {file.SupportFiles} {file.Comment}");

            // GetFileHistory maps every item and keeps the server's order 1, 3, 2 rather than
            // sorting it.
            RevitFile history = repository.GetFileHistory("", "Projects#Tower#Tower.rvt");
            Assert.True(history.FileFound);
            Assert.Equal(new[] { "1 amy 100 10 first", "3 bob 300 30 third", "2 cy 200 20 second" },
                history.FileVersions.Select(v => $"{v.Version} {v.Username} {v.ModelSize} {v.SupportFiles} {v.Comment}"));
        }

        [Fact]
        public void GetFileDetailsWithoutHistoryOrWithAFault()
        {
            _server.Histories["Projects/Tower/New.rvt"] = new ModelHistoryData { Items = new ModelHistoryItem[0] };
            var repository = LocalRepository();

            // An empty history still means the model exists: FileFound is true while HistoryFound
            // is false.
            RevitFile fresh = repository.GetFileDetails("", "Projects/Tower/New.rvt");
            Assert.True(fresh.FileFound);
            Assert.False(fresh.HistoryFound);

            _server.FaultMessage = "The model does not exist.";
            // A fault marks the file as not found but still fills ExternalPath from the requested
            // path, and FileExists answers false under the same fault.
            RevitFile missing = repository.GetFileDetails("", "Projects/Tower/New.rvt");
            Assert.False(missing.FileFound);
            Assert.Equal($"RSN://{Environment.MachineName}/Projects/Tower/New.rvt", missing.ExternalPath);
            Assert.False(repository.FileExists("Projects/Tower/New.rvt"));
        }

        [Fact]
        public void IsServerLockedRetriesThrownErrorsButNotFaults()
        {
            // The root's lock state Unlocked is what IsServerLocked reports as Locked_Unlocked.
            _server.Folders[""] = new FolderContents { LockState = LockState.Unlocked, Folders = new FolderData[0], Models = new ModelData[0] };
            var repository = LocalRepository();

            // Two failures and then a success make three calls, so a failed call is retried.
            _server.FailuresLeft = 2;
            Assert.Equal(RevitLockStatus.Locked_Unlocked, repository.IsServerLocked());
            Assert.Equal(3, _server.Calls.Count);

            // Three failures in a row end the attempts: the log grows from 3 to 6 calls and the
            // result is NotAvailable, so three tries is the limit per check.
            _server.FailuresLeft = 3;
            Assert.Equal(RevitLockStatus.NotAvailable, repository.IsServerLocked());
            Assert.Equal(6, _server.Calls.Count);

            // A fault counts as an answer rather than an error: only one more call is logged (6 to
            // 7) before NotAvailable.
            _server.FaultMessage = "The server is locked by another admin.";
            Assert.Equal(RevitLockStatus.NotAvailable, repository.IsServerLocked());
            Assert.Equal(7, _server.Calls.Count);
        }

        [Fact]
        public void DirectoryHasChildrenCountsFoldersAndModels()
        {
            _server.Directories["Projects/Tower"] = new DirectoryData { ModelCount = 1 };
            _server.Directories["Projects/Empty"] = new DirectoryData();
            var repository = LocalRepository();

            // One model alone, with no folders, is enough for true, while the entry whose counts
            // are all zero gives false.
            Assert.True(repository.DirectoryHasChildren("Projects#Tower"));
            Assert.False(repository.DirectoryHasChildren("Projects#Empty"));
        }

        [Fact]
        public void AddFolderPutsAFolderWithoutPathUnderTheProjectAndReturnsTheFault()
        {
            var repository = LocalRepository();

            // An empty folder path puts the new folder under "Projects/" plus the project name,
            // unless the new folder is itself named "Projects", which goes to the root. Each
            // success returns an empty string.
            Assert.Equal("", repository.AddFolder("Tower", "", "Arch"));
            Assert.Equal("", repository.AddFolder("Tower", "", "Projects"));
            // A given path is normalized and used as the parent.
            Assert.Equal("", repository.AddFolder("Tower", "Projects#Tower#Arch", "Levels"));
            _server.FaultMessage = "The folder already exists.";
            // Under a fault the message is returned instead of thrown.
            Assert.Equal("The folder already exists.", repository.AddFolder("Tower", "Projects#Tower", "Arch"));

            Assert.Equal(new[] { "NewFolder Projects/Tower|Arch", "NewFolder |Projects", "NewFolder Projects/Tower/Arch|Levels", "NewFolder Projects/Tower|Arch" }, _server.Calls);
        }

        [Fact]
        public void RenamesSplitThePathIntoContainingFolderAndName()
        {
            var repository = LocalRepository();

            // The path is split at its last separator, so "Projects#Tower#Arch" becomes the
            // containing folder "Projects/Tower" and the name "Arch", which are sent together with
            // the new name.
            Assert.Equal("", repository.UpdateFolder("Projects#Tower#Arch", "Architecture"));
            // The artifact step of a file rename joins Windows separators, which Linux paths do
            // not resolve; only its server call is checked here.
            repository.UpdateFile("Projects#Tower#Tower.rvt", "Tower2026.rvt");
            _server.FaultMessage = "The name is in use.";
            // A refused rename is still sent to the server, and its fault message comes back as
            // the result.
            Assert.Equal("The name is in use.", repository.UpdateFolder("Projects/Tower/Struct", "Arch"));

            Assert.Equal(new[] { "Rename Projects/Tower|Arch|Architecture", "Rename Projects/Tower|Tower.rvt|Tower2026.rvt", "Rename Projects/Tower|Struct|Arch" }, _server.Calls);
        }

        [Fact]
        public void DeleteFolderRemovesTheArtifactFolderOnlyAfterTheServerDeleted()
        {
            // Artifact folders mirror the server paths beneath the per-test folder.
            Directory.CreateDirectory(_artifacts + "Projects/Tower/Old");
            Directory.CreateDirectory(_artifacts + "Projects/Tower/Kept");
            var repository = LocalRepository();

            Assert.Equal("", repository.DeleteFolder("Projects/Tower/Old"));
            _server.FaultMessage = "The folder holds locked models.";
            Assert.Equal("The folder holds locked models.", repository.DeleteFolder("Projects/Tower/Kept"));

            // Only the delete the server accepted removes its artifact folder; the refused one
            // keeps its artifacts even though the server was called.
            Assert.False(Directory.Exists(_artifacts + "Projects/Tower/Old"));
            Assert.True(Directory.Exists(_artifacts + "Projects/Tower/Kept"));
            Assert.Equal(new[] { "Delete Projects/Tower/Old", "Delete Projects/Tower/Kept" }, _server.Calls);
        }

        [Fact]
        public void PathsOutsideTheArtifactFolderAreRefusedBeforeAnyServerCall()
        {
            var repository = LocalRepository();

            // A relative path that climbs out with "..", written with '/' or '#', fails the same
            // check. The check returns this message before any server call, and for a paste it
            // applies to the target.
            Assert.Equal("The folder path lies outside the project artifact path.", repository.DeleteFolder("../Other"));
            Assert.Equal("The folder path lies outside the project artifact path.", repository.PasteCutFolder("Projects#Tower#Arch", "..#..#Elsewhere"));

            Assert.Empty(_server.Calls);
        }

        [Fact]
        public void PastingFoldersMovesOrCopiesTheArtifactFolderToo()
        {
            Directory.CreateDirectory(_artifacts + "Projects/Tower/Arch/Levels");
            File.WriteAllText(_artifacts + "Projects/Tower/Arch/Levels/notes.txt", "L1");
            var repository = LocalRepository();

            // Copy first creates the source folder's name under the target and then pastes with
            // Copy; cut pastes with Move and creates nothing first.
            Assert.Equal("", repository.PasteCopyFolder("Projects#Tower#Arch", "Projects#Copy"));
            Assert.Equal("", repository.PasteCutFolder("Projects#Tower#Arch", "Projects#Moved"));

            // The copied and moved artifacts put the source folder's contents (Levels) directly
            // under the target folder, and after the move the source artifact folder is gone.
            Assert.Equal("L1", File.ReadAllText(_artifacts + "Projects/Copy/Levels/notes.txt"));
            Assert.Equal("L1", File.ReadAllText(_artifacts + "Projects/Moved/Levels/notes.txt"));
            Assert.False(Directory.Exists(_artifacts + "Projects/Tower/Arch"));
            // Paste entries read source, target, Copy or Move, and then a flag that is True in
            // both cases.
            Assert.Equal(new[] { "NewFolder Projects/Copy|Arch", "Paste Projects/Tower/Arch|Projects/Copy|Copy|True", "Paste Projects/Tower/Arch|Projects/Moved|Move|True" }, _server.Calls);
        }

        [Fact]
        public void PastingAFileReplacesTheOneAtTheTarget()
        {
            var repository = LocalRepository();

            Assert.Equal("", repository.PasteCutFile("Projects#Tower#Tower.rvt", "Projects#Archive"));
            Assert.Equal("", repository.PasteCopyFile("Projects#Tower#Site.rvt", "Projects#Archive"));

            // Each file paste first deletes the same-named file at the target and then pastes to
            // the full target path, which is the target folder plus the source file name.
            Assert.Equal(new[] { "Delete Projects/Archive/Tower.rvt", "Paste Projects/Tower/Tower.rvt|Projects/Archive/Tower.rvt|Move|True", "Delete Projects/Archive/Site.rvt", "Paste Projects/Tower/Site.rvt|Projects/Archive/Site.rvt|Copy|True" }, _server.Calls);
        }

        [Fact]
        public void LockAndUnlockItems()
        {
            var repository = LocalRepository();

            Assert.Equal("", repository.LockItem("Projects#Tower#Tower.rvt"));
            Assert.Equal("", repository.UnlockItem("Projects#Tower#Tower.rvt"));

            // Lock sends only the path; Unlock adds a flag, which is sent as True.
            Assert.Equal(new[] { "Lock Projects/Tower/Tower.rvt", "Unlock Projects/Tower/Tower.rvt|True" }, _server.Calls);
        }

        [Fact]
        public void ALockOrUnlockTheServerRefusesGivesItsFault()
        {
            var repository = LocalRepository();
            _server.FaultMessage = "The model is in use.";

            // With a fault set, both return the fault message instead of an empty string.
            Assert.Equal("The model is in use.", repository.LockItem("Projects#Tower#Tower.rvt"));
            Assert.Equal("The model is in use.", repository.UnlockItem("Projects#Tower#Tower.rvt"));
        }
    }
}
