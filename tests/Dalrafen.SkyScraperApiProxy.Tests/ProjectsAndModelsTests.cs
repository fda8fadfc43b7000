/*
 * Runs the project and model scanning client against an in-process HTTP service and checks what it
 * reads back. Each test first resets the shared service with a handler that maps a request's path
 * and query to a JSON reply, with null for anything the test does not expect. The test then calls
 * the client from Service.NewApi() and compares the parsed projects or models, and the requests
 * the service recorded. The last tests check the model de-duplication and the search filter
 * builders directly, without any HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrafen.SkyScraperMonitor.ModelScanRefactor;
using Xunit;

namespace Dalrafen.SkyScraperApiProxy.Tests
{
    public class ProjectsAndModelsTests
    {
        /// <summary>
        /// One static instance is shared by every test here, so each test must call Reset with its
        /// own handler before using the client. The request count checked in the first test assumes
        /// Reset starts an empty request list.
        /// </summary>
        private static FakeAutodeskService Service => FakeAutodeskService.Instance;

        /// <summary>
        /// Builds the JSON for one project resource. The doubled braces become literal braces in
        /// the interpolated verbatim string. The scope drops the first two characters of the id, so
        /// "b.p1" gives "b360project.p1". The root folder id ends in the name, so "Tower" gives
        /// "...co.root-Tower".
        /// </summary>
        private static string project(string id, string name, string projectType) => $@"{{""type"":""projects"",""id"":""{id}"",
            ""attributes"":{{""name"":""{name}"",""scopes"":[""b360project.{id.Substring(2)}"",""global""],
              ""extension"":{{""type"":""projects:autodesk.bim360:Project"",""data"":{{""projectType"":""{projectType}""}}}}}},
            ""relationships"":{{""rootFolder"":{{""data"":{{""type"":""folders"",""id"":""urn:adsk.wipprod:fs.folder:co.root-{name}""}}}}}}}}";

        [Fact]
        public void GetProjectsInHub_FollowsNextLinksAndReadsProjectFields()
        {
            // Two pages are served. The first request has no page number and gets Tower plus a
            // next link to page 1 on the service's own URL. The second request gets Annex and only
            // a self link, which is where paging has to stop.
            Service.Reset(r =>
            {
                if (r.Path != "/project/v1/hubs/b.hub1/projects")
                    return null;
                if (r.Query.Contains("page[number]=1"))
                    return FakeAutodeskService.Reply.Json($@"{{""links"":{{""self"":{{""href"":""x""}}}},""data"":[{project("b.p2", "Annex", "Hospital")}]}}");
                return FakeAutodeskService.Reply.Json($@"{{""links"":{{""next"":{{""href"":""{Service.Url}/project/v1/hubs/b.hub1/projects?page[number]=1&page[limit]=200""}}}},
                    ""data"":[{project("b.p1", "Tower", "Office")}]}}");
            });

            // The hub id picks the path the handler answers. The other two arguments are passed
            // through as they stand.
            var projects = Service.NewApi().GetProjectsInHub("b.hub1", "Acme", "US");

            // Tower comes before Annex, which shows the pages are appended in the order they were
            // fetched.
            Assert.Equal(new[] { "Tower", "Annex" }, projects.Select(p => p.Name));
            var tower = projects[0];
            Assert.Equal("b.p1", tower.Id);
            Assert.Equal("Office", tower.ProjectType);
            // Both scopes from the JSON array are joined with a comma and no space.
            Assert.Equal("b360project.p1,global", tower.Scopes);
            Assert.Equal("urn:adsk.wipprod:fs.folder:co.root-Tower", tower.RootFolder);
            var first = Service.Requests.First();
            // The client from NewApi sends its access token as a Bearer header.
            Assert.Equal("Bearer test-access-token", first.Authorization);
            // The page size of 200 is asked for by the client on its first request, not taken from
            // the next link.
            Assert.Contains("page[limit]=200", first.Query);
            // One request per page, and none after the page with no next link.
            Assert.Equal(2, Service.Requests.Count);
        }

        /// <summary>
        /// A top folder listing with an rvt model item, a pdf item and one subfolder. The versions
        /// in "included" are found through each item's relationships.tip id, and they hold the
        /// version number, size, mime type and modelGuid.
        /// </summary>
        private const string ContentsTop = @"{""links"":{""self"":{""href"":""x""}},
          ""data"":[
            {""type"":""items"",""id"":""urn:adsk.wipprod:dm.lineage:A1"",
             ""attributes"":{""displayName"":""Tower.rvt"",""hidden"":false,""extension"":{""type"":""items:autodesk.bim360:C4RModel""}},
             ""relationships"":{""tip"":{""data"":{""type"":""versions"",""id"":""urn:adsk.wipprod:fs.file:vf.A1?version=4""}},
                                ""parent"":{""data"":{""type"":""folders"",""id"":""urn:adsk.wipprod:fs.folder:co.pf""}}}},
            {""type"":""items"",""id"":""urn:adsk.wipprod:dm.lineage:N1"",
             ""attributes"":{""displayName"":""Notes.pdf"",""extension"":{""type"":""items:autodesk.bim360:File""}},
             ""relationships"":{""tip"":{""data"":{""type"":""versions"",""id"":""urn:adsk.wipprod:fs.file:vf.N1?version=1""}},
                                ""parent"":{""data"":{""type"":""folders"",""id"":""urn:adsk.wipprod:fs.folder:co.pf""}}}},
            {""type"":""folders"",""id"":""urn:adsk.wipprod:fs.folder:co.st"",
             ""attributes"":{""name"":""Structure"",""displayName"":""Structure"",""extension"":{""type"":""folders:autodesk.bim360:Folder""}}}
          ],
          ""included"":[
            {""type"":""versions"",""id"":""urn:adsk.wipprod:fs.file:vf.A1?version=4"",
             ""attributes"":{""name"":""Tower.rvt"",""displayName"":""Tower.rvt"",""versionNumber"":4,""storageSize"":52428800,
               ""createTime"":""2024-05-01T10:00:00.0000000Z"",""lastModifiedTime"":""2024-05-02T11:00:00.0000000Z"",
               ""mimeType"":""application/vnd.autodesk.r360"",
               ""extension"":{""type"":""versions:autodesk.bim360:C4RModel"",
                 ""data"":{""modelGuid"":""11111111-2222-3333-4444-555555555555"",""projectGuid"":""66666666-7777-8888-9999-000000000000""}}},
             ""relationships"":{""storage"":{""data"":{""id"":""urn:adsk.objects:os.object:wip.dm.prod/a1.rvt""}}}},
            {""type"":""versions"",""id"":""urn:adsk.wipprod:fs.file:vf.N1?version=1"",
             ""attributes"":{""displayName"":""Notes.pdf"",""versionNumber"":1,""storageSize"":10,""mimeType"":""application/pdf"",
               ""extension"":{""type"":""versions:autodesk.bim360:File""}}}
          ]}";

        /// <summary>
        /// The listing of the subfolder: one rvt item whose extension type is a plain File, not a
        /// model type.
        /// </summary>
        private const string ContentsStructure = @"{""links"":{""self"":{""href"":""x""}},
          ""data"":[
            {""type"":""items"",""id"":""urn:adsk.wipprod:dm.lineage:B1"",
             ""attributes"":{""displayName"":""Frame.rvt"",""extension"":{""type"":""items:autodesk.bim360:File""}},
             ""relationships"":{""tip"":{""data"":{""type"":""versions"",""id"":""urn:adsk.wipprod:fs.file:vf.B1?version=2""}},
                                ""parent"":{""data"":{""type"":""folders"",""id"":""urn:adsk.wipprod:fs.folder:co.st""}}}}
          ],
          ""included"":[
            {""type"":""versions"",""id"":""urn:adsk.wipprod:fs.file:vf.B1?version=2"",
             ""attributes"":{""displayName"":""Frame.rvt"",""versionNumber"":2,""storageSize"":2048,""mimeType"":""application/vnd.autodesk.revit"",
               ""extension"":{""type"":""versions:autodesk.bim360:File""}}}
          ]}";

        // Scans the Tower project's "Project Files" folder for Revit models.
        private bool scanProjectFiles(List<SkyScraperApiModel> models)
        {
            // The project's root folder is not where the scan starts. The search details below
            // point it at the co.pf folder.
            var project = new SkyScraperApiProject("b.p1", "b.hub1", "Acme", "US", "Tower", "urn:adsk.wipprod:fs.folder:co.root",
                "projects:autodesk.bim360:Project", "ACC", "");
            // A content scan that keeps files of type rvt, starting at the folder named "Project
            // Files".
            var search = SearchParameters.getFilterByFileTypeContent("rvt",
                new SearchParameters.SearchFolderDetails { Id = "urn:adsk.wipprod:fs.folder:co.pf", Name = "Project Files" });
            // The bool returned is true when the scan hit an error, as the assertions below read
            // it.
            return Service.NewApi().GetModelsInProject(models, project, search);
        }

        [Fact]
        public void GetModelsInProject_ContentScanWalksSubfoldersAndKeepsTheFilteredModels()
        {
            Service.Reset(r =>
            {
                if (r.Path == "/data/v1/projects/b.p1/folders/urn:adsk.wipprod:fs.folder:co.pf/contents")
                    return FakeAutodeskService.Reply.Json(ContentsTop);
                if (r.Path == "/data/v1/projects/b.p1/folders/urn:adsk.wipprod:fs.folder:co.st/contents")
                    return FakeAutodeskService.Reply.Json(ContentsStructure);
                return null;
            });
            var models = new List<SkyScraperApiModel>();

            bool errors = scanProjectFiles(models);

            Assert.False(errors);
            // Notes.pdf is left out by the type filter. Frame.rvt, a plain File item from the
            // subfolder, is kept and listed after the top folder's model.
            Assert.Equal(new[] { "Tower.rvt", "Frame.rvt" }, models.Select(m => m.Name));
            var tower = models[0];
            // Id is the part of the lineage URN after its last colon:
            // "urn:adsk.wipprod:dm.lineage:A1" gives "A1". Urn keeps the full string.
            Assert.Equal("A1", tower.Id);
            Assert.Equal("urn:adsk.wipprod:dm.lineage:A1", tower.Urn);
            // Version and size come from the tip version and are stored as strings.
            Assert.Equal("4", tower.Version);
            Assert.Equal("52428800", tower.Size);
            // Guid is the modelGuid in the version's extension data.
            Assert.Equal("11111111-2222-3333-4444-555555555555", tower.Guid);
            Assert.Equal("Project Files", tower.FolderPath);
            var frame = models[1];
            // The subfolder's name is added to the parent path with Path.Combine, so the separator
            // is the platform's own.
            Assert.Equal(Path.Combine("Project Files", "Structure"), frame.FolderPath);
            Assert.Equal("urn:adsk.wipprod:fs.folder:co.st", frame.FolderId);
            Assert.Equal("application/vnd.autodesk.revit", frame.MimeType);
        }

        [Fact]
        public void GetModelsInProject_ContentScanReportsAFolderThatKeepsRefusingAndGoesOn()
        {
            // Counts the requests made for the Structure folder.
            int refusals = 0;
            Service.Reset(r =>
            {
                if (r.Path == "/data/v1/projects/b.p1/folders/urn:adsk.wipprod:fs.folder:co.pf/contents")
                    return FakeAutodeskService.Reply.Json(ContentsTop);
                // The folder is refused 20 times, then answered, so a scan that keeps asking ends too.
                if (r.Path == "/data/v1/projects/b.p1/folders/urn:adsk.wipprod:fs.folder:co.st/contents")
                    return ++refusals <= 20
                        ? new FakeAutodeskService.Reply { Status = 403, Body = @"{""errors"":[{""title"":""Forbidden""}]}" }
                        : FakeAutodeskService.Reply.Json(ContentsStructure);
                // Any other path gets a null reply.
                return null;
            });
            var models = new List<SkyScraperApiModel>();

            bool errors = scanProjectFiles(models);

            // One refused folder is enough to report errors for the whole scan.
            Assert.True(errors);
            // Only one request reached the refused folder, so a 403 is not retried.
            Assert.Equal(1, refusals);
            // The scan goes on after the refusal and keeps the model already found in the top
            // folder.
            Assert.Equal(new[] { "Tower.rvt" }, models.Select(m => m.Name));
        }

        [Fact]
        public void CurrentSkyscraperModels_ARepeatedIdKeepsTheFirstAndTheModelsAfterIt()
        {
            // Ids A1, B1, A1, C1 with FolderIds f0 to f3, so each copy of A1 can be told apart.
            var known = new[] { "A1", "B1", "A1", "C1" }.Select((id, i) => new SkyScraperApiModel { Id = id, FolderId = "f" + i }).ToList();

            var current = new CurrentSkyscraperModels(known);

            // Four models in, three out: the second A1 is dropped.
            Assert.Equal(3, current.Count);
            var lines = new List<string>();
            // Output hands each formatted line to the callback given.
            current.Output(lines.Add);
            // The A1 that is kept is the first one, with FolderId f0 and not f2.
            Assert.Contains(lines, l => l.Contains("ID: A1 ") && l.Contains("FolderID: f0"));
            // C1, which comes after the repeated id, is still kept.
            Assert.Contains(lines, l => l.Contains("ID: C1 "));
        }

        [Fact]
        public void IncrementalSearch_SendsALocalLastQueryTimeAsUtc()
        {
            // The scan host's clock runs in a zone away from UTC.
            string tz = Environment.GetEnvironmentVariable("TZ");
            // Setting TZ and clearing the cached zone data makes TimeZoneInfo.Local pick up New
            // York on hosts that read TZ.
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // 11:00 local time in New York, during daylight time (UTC-4), is 15:00 UTC.
                var lastQuery = new DateTime(2024, 5, 2, 11, 0, 0, DateTimeKind.Local);

                string filter = SearchParametersNew.getIncrementalSearch("rvt", lastQuery).BuildFilterString();

                // The local time is sent converted to UTC with seven fractional digits and a Z
                // suffix. The lastModifiedTime filter comes before fileType.
                Assert.Equal("?filter[lastModifiedTime]-ge=2024-05-02T15:00:00.0000000Z&filter[fileType]=rvt", filter);
            }
            finally
            {
                // Restores the old zone and clears the cache again, so later tests in the process
                // see the host's own zone.
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ScanContents_KeepsTheFilterTypesInAnyCaseAndLeavesOutTheExcludedOnes()
        {
            // A type with a leading "!" is excluded. The others are the types to keep.
            var search = SearchParametersNew.getScanContents("rvt,!nwd");

            // Extensions are matched without regard to case.
            Assert.True(search.HasFileType("Tower.RVT"));
            Assert.False(search.HasFileType("Tower.nwd"));
            // "rv" does not match "rvt", so the whole extension must match, not a prefix.
            Assert.False(search.HasFileType("Tower.rv"));
        }

        [Fact]
        public void GetModelsInProjectWithPath_SearchesFromTheFolderOfThePathAndReadsEachModelsPath()
        {
            // The project id is also the prefix of the folder ids, so "b.s1.st" is the Structure
            // folder in the tree that FolderTests.tree serves.
            const string p = "b.s1";
            Service.Reset(r =>
            {
                // The search endpoint is answered only on the folder the path leads to, and only
                // with the fileType filter in the query.
                if (r.Path == $"/data/v1/projects/{p}/folders/{p}.st/search" && r.Query.Contains("filter[fileType]=rvt"))
                    return FakeAutodeskService.Reply.Json($@"{{""links"":{{""self"":{{""href"":""x""}}}},
                      ""data"":[{{""type"":""versions"",""id"":""urn:adsk.wipprod:fs.file:vf.S1?version=7"",
                        ""attributes"":{{""name"":""Core.rvt"",""displayName"":""Core.rvt"",""versionNumber"":7,""storageSize"":4096,
                          ""mimeType"":""application/vnd.autodesk.r360"",""lastModifiedTime"":""2024-06-01T08:00:00.0000000Z"",
                          ""extension"":{{""type"":""versions:autodesk.bim360:C4RModel"",""data"":{{""modelGuid"":""aaaaaaaa-0000-0000-0000-000000000001""}}}}}},
                        ""relationships"":{{""item"":{{""data"":{{""type"":""items"",""id"":""urn:adsk.wipprod:dm.lineage:S1""}}}}}}}}],
                      ""included"":[{{""type"":""items"",""id"":""urn:adsk.wipprod:dm.lineage:S1"",
                        ""attributes"":{{""displayName"":""Core.rvt"",""extension"":{{""type"":""items:autodesk.bim360:C4RModel""}}}},
                        ""relationships"":{{""parent"":{{""data"":{{""type"":""folders"",""id"":""{p}.l1""}}}}}}}}]}}");
                // The model's path is read from a separate item request with
                // includePathInProject=true.
                if (r.Path == $"/data/v1/projects/{p}/items/urn:adsk.wipprod:dm.lineage:S1" && r.Query.Contains("includePathInProject=true"))
                    return FakeAutodeskService.Reply.Json(@"{""data"":{""type"":""items"",""attributes"":{""pathInProject"":""/Project Files/Structure/Level 1""}}}");
                // All other requests, such as the folder lookups for the path, go to
                // FolderTests.tree for this project.
                return FolderTests.tree(r, p);
            });
            var models = new List<SkyScraperApiModel>();

            // The path segments are walked from the project to the folder where the search starts.
            bool errors = Service.NewApi().GetModelsInProjectWithPath(models, FolderTests.project(p),
                SearchParameters.getFilterByFileTypeSearch("rvt"), new[] { "Project Files", "Structure" });

            Assert.False(errors);
            var core = models.Single();
            Assert.Equal("Core.rvt", core.Name);
            Assert.Equal("7", core.Version);
            Assert.Equal("aaaaaaaa-0000-0000-0000-000000000001", core.Guid);
            // FolderId comes from the parent relationship of the included item, not from the
            // folder that was searched.
            Assert.Equal($"{p}.l1", core.FolderId);
            // The leading slash of pathInProject is dropped and its slashes become backslashes:
            // "/Project Files/Structure/Level 1" gives "Project Files\Structure\Level 1".
            Assert.Equal(@"Project Files\Structure\Level 1", core.FolderPath);
        }
    }
}
