/*
 * Folder lookups of the API proxy, run against a fake HTTP service that answers each request by
 * its path and records it. The tree helper answers a small folder hierarchy whose ids are prefixed
 * by a project id, so each test can use its own project. Every test first resets the shared fake
 * with its own handler. It then builds an API from the fake, calls the folder utility or the
 * contents enumerator, and checks results and the recorded requests.
 */
using System;
using System.Linq;
using Xunit;

namespace Dalrafen.SkyScraperApiProxy.Tests
{
    /// <summary>
    /// Folder paths on a sample tree: Project Files \ Structure \ Level 1 (+ a sibling "Archive").
    /// </summary>
    public class FolderTests
    {
        /// <summary>
        /// A single shared fake; each test calls Reset with its own handler before use, and the
        /// request counts checked are taken after that reset.
        /// </summary>
        private static FakeAutodeskService Service => FakeAutodeskService.Instance;

        /// <summary>
        /// Doubled braces are literal braces in this interpolated verbatim string, and doubled
        /// quotes are literal quotes.
        /// </summary>
        private static string folder(string id, string name) =>
            $@"{{""type"":""folders"",""id"":""{id}"",""attributes"":{{""name"":""{name}"",""displayName"":""{name}"",""hidden"":false,
                 ""extension"":{{""type"":""folders:autodesk.bim360:Folder"",""data"":{{}}}}}}}}";

        /// <summary>
        /// Any path not listed gets null from the handler, so only these six routes carry data for
        /// project p.
        /// </summary>
        internal static FakeAutodeskService.Reply tree(FakeAutodeskService.Request r, string p)
        {
            // The wrapper has a self link and no next link, so each listing is a single page.
            string data(params string[] items) => $@"{{""links"":{{""self"":{{""href"":""x""}}}},""data"":[{string.Join(",", items)}]}}";
            if (r.Path == $"/project/v1/hubs/b.hub1/projects/{p}/topFolders")
                return FakeAutodeskService.Reply.Json($@"{{""data"":[{{""type"":""folders"",""id"":""{p}.pf"",
                    ""attributes"":{{""name"":""Project Files"",""displayName"":""Project Files"",
                      ""extension"":{{""type"":""folders:autodesk.bim360:Folder"",""data"":{{""isRoot"":false}}}}}}}}]}}");
            // Archive is listed before Structure, so a path walk has to pick by name rather than
            // by position.
            if (r.Path == $"/data/v1/projects/{p}/folders/{p}.pf/contents")
                return FakeAutodeskService.Reply.Json(data(folder($"{p}.arc", "Archive"), folder($"{p}.st", "Structure")));
            if (r.Path == $"/data/v1/projects/{p}/folders/{p}.st/contents")
                return FakeAutodeskService.Reply.Json(data(folder($"{p}.l1", "Level 1")));
            // The folder route and the two parent routes let a full path be built upward from
            // Level 1 to Project Files.
            if (r.Path == $"/data/v1/projects/{p}/folders/{p}.l1")
                return FakeAutodeskService.Reply.Json($@"{{""data"":{folder($"{p}.l1", "Level 1")}}}");
            if (r.Path == $"/data/v1/projects/{p}/folders/{p}.l1/parent")
                return FakeAutodeskService.Reply.Json($@"{{""data"":{folder($"{p}.st", "Structure")}}}");
            if (r.Path == $"/data/v1/projects/{p}/folders/{p}.st/parent")
                return FakeAutodeskService.Reply.Json($@"{{""data"":{folder($"{p}.pf", "Project Files")}}}");
            return null;
        }

        /// <summary>
        /// The hub id "b.hub1" must match the hub in the topFolders route that tree answers.
        /// </summary>
        internal static SkyScraperApiProject project(string id) =>
            new SkyScraperApiProject(id, "b.hub1", "Acme", "US", "Tower", id + ".root", "projects:autodesk.bim360:Project", "ACC", "");

        [Fact]
        public void FindFolderIdAndFullPathFromPath_WalksTheTreeFromTheTopFolder()
        {
            Service.Reset(r => tree(r, "b.f1"));

            // "structure" is given in lower case and still matches "Structure".
            var found = Service.NewApi().GetFolderUtil().FindFolderIdAndFullPathFromPath(project("b.f1"), new[] { "Project Files", "structure", "Level 1" });

            Assert.Equal("b.f1.l1", found.Item1);
            // The returned path joins the requested segments with backslashes as they were given,
            // keeping the lower-case "structure".
            Assert.Equal(@"Project Files\structure\Level 1", found.Item2);
        }

        [Fact]
        public void FindFolderIdAndFullPathFromPath_MissingFolderGivesNull()
        {
            Service.Reset(r => tree(r, "b.f2"));

            // Level 9 is not among Structure's subfolders, so the lookup gives null rather than a
            // partial path.
            var found = Service.NewApi().GetFolderUtil().FindFolderIdAndFullPathFromPath(project("b.f2"), new[] { "Project Files", "Structure", "Level 9" });

            Assert.Null(found);
        }

        [Fact]
        public void GetFullFolderPathOptimized_WalksParentsOnceThenAnswersFromTheCache()
        {
            Service.Reset(r => tree(r, "b.f3"));
            var folders = Service.NewApi().GetFolderUtil();
            var p = project("b.f3");

            Assert.Equal(@"Project Files\Structure\Level 1", folders.GetFullFolderPathOptimized(p, "b.f3.l1", true));
            // Counts the requests the first call needed; the second call must add none, being
            // answered from the cache.
            int requests = Service.Requests.Count;
            Assert.Equal(@"Project Files\Structure\Level 1", folders.GetFullFolderPathOptimized(p, "b.f3.l1", true));

            Assert.True(requests > 0);
            Assert.Equal(requests, Service.Requests.Count);
        }

        [Fact]
        public void GetSubfolders_FollowsTheNextLinkToTheSecondPage()
        {
            const string p = "b.f5";
            string contents = $"/data/v1/projects/{p}/folders/{p}.pf/contents";
            Service.Reset(r =>
            {
                // A listing that keeps asking is cut off after a few requests.
                if (r.Path != contents || Service.Requests.Count > 4)
                    return null;
                // Only the follow-up request carries page[number]=1; the first request lacks it
                // and is given a next link pointing at that page.
                if (r.Query.Contains("page[number]=1"))
                    return FakeAutodeskService.Reply.Json($@"{{""links"":{{""self"":{{""href"":""x""}}}},""data"":[{folder($"{p}.st", "Structure")}]}}");
                return FakeAutodeskService.Reply.Json($@"{{""links"":{{""next"":{{""href"":""{Service.Url}{contents}?filter[type]=folders&page[number]=1&page[limit]=200""}}}},
                    ""data"":[{folder($"{p}.arc", "Archive")}]}}");
            });

            var subfolders = Service.NewApi().GetFolderUtil().GetSubfolders(p, $"{p}.pf", "Project Files", false);

            Assert.Equal(new[] { "Archive", "Structure" }, subfolders.Select(f => f.Name));
            Assert.Equal("Project Files/Structure", subfolders[1].RelativePath);
            // One request per page: the first page and the page its next link named.
            Assert.Equal(2, Service.Requests.Count);
        }

        [Fact]
        public void EnumerateItems_RollupFilterSkipsTopFoldersUnchangedSinceTheLastRun()
        {
            const string p = "b.f6";
            // Each top folder carries a lastModifiedTimeRollup, the value the filter compares with
            // the last run.
            string top(string id, string name, string rollup) => $@"{{""type"":""folders"",""id"":""{p}.{id}"",
                ""attributes"":{{""name"":""{name}"",""displayName"":""{name}"",""lastModifiedTimeRollup"":""{rollup}""}}}}";
            string[] enumerated(DateTime lastRun)
            {
                // Both top folders have empty contents, so the only difference between runs is
                // which folders get their contents requested.
                Service.Reset(r => r.Path == $"/project/v1/hubs/b.hub1/projects/{p}/topFolders"
                    ? FakeAutodeskService.Reply.Json($"{{\"data\":[{top("pf", "Project Files", "2024-06-10T00:00:00Z")},{top("sh", "Shared", "2024-01-10T00:00:00Z")}]}}")
                    : r.Path.EndsWith("/contents") ? FakeAutodeskService.Reply.Json("{\"data\":[]}") : null);
                // The enumerator gets its token from the given function and sends requests through
                // the fake API's HTTP client.
                var enumerator = new UnifiedContentsEnumerator(() => "test-access-token", Service.NewApi().HTTPClientRequest, null);
                var result = enumerator.EnumerateItems(UnifiedEnumerationRequest.FromTopFolders(p, "b.hub1", false, false,
                    UnifiedModificationFilterStatus.StopRecursiveContentsEnumerationWhenRolledUpDataHasNotChanged(lastRun)));
                Assert.True(result.Success);
                return Service.Requests.Where(r => r.Path.EndsWith("/contents")).Select(r => r.Path).ToArray();
            }

            // A last run between the two folders' rollups leaves only Project Files, whose rollup
            // is the later one, to be read; Shared is skipped.
            Assert.Equal(new[] { $"/data/v1/projects/{p}/folders/{p}.pf/contents" }, enumerated(new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc)));
            // A first run has no last time, and every top folder is read.
            Assert.Equal(2, enumerated(DateTime.MinValue).Length);
        }

        [Fact]
        public void GetFolderUtil_QueriesWithTheTokenOfItsOwnApi()
        {
            Service.Reset(r => tree(r, "b.f4"));
            // A first API is built and then left unused, so a utility that kept reaching back to
            // it would send its token.
            Service.NewApi().GetFolderUtil();
            var other = Service.NewApi(new TokenSource(System.DateTime.UtcNow.AddHours(1), "other-access-token"));

            var topFolders = other.GetFolderUtil().GetTopFolders(project("b.f4"));

            Assert.Equal("Project Files", topFolders.Single().Name);
            // Every recorded request carries the second API's token, so the folder utility uses
            // the token of the API it came from.
            Assert.All(Service.Requests, r => Assert.Equal("Bearer other-access-token", r.Authorization));
        }
    }
}
