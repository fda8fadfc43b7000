/*
 * Runs upload actions, looked up by name, against the settings and parameters built by Config, and
 * checks how each one stops when its service can't be reached or no token is given. Run covers the
 * short cases and returns the failure message, or an exception's text, for a substring match. The
 * detailed cases start a local HTTP listener through Serve, whose handlers script the replies and
 * record what the action sent. ExecuteDropbox also uses reflection to point the Dropbox action's
 * two private clients at that listener for one call, and it puts their URLs back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TaskActionAPI;
using Xunit;

namespace TaskActions.Tests
{
    /// <summary>
    /// The upload actions read their configuration and token, build their requests and stop at the
    /// service, which can't be reached from here.
    /// </summary>
    public class UploadActionTests : IClassFixture<Plugins>
    {
        /// <summary>
        /// One configuration serves every action: ProjectWise settings plus the combined parameter
        /// keys the various actions read.
        /// </summary>
        private static TaskActionConfig Config(string provider)
        {
            var config = new TaskActionConfig(new List<Setting> {
                new Setting { Category = "PROJECTWISE", Name = "Server", Value = "pw.invalid" },
                new Setting { Category = "PROJECTWISE", Name = "Database", Value = "Design" },
                new Setting { Category = "PROJECTWISE", Name = "Username", Value = "pwuser" },
                new Setting { Category = "PROJECTWISE", Name = "Password", Value = "pwpass" } })
            {
                CurrentProjectId = "p-1",
                Parameters = new Dictionary<string, string> {
                    { "targetFolder", "Deliverables/Sheets" }, { "targetHub", "b.hub" }, { "targetProject", "b.project" },
                    { "projectId", "42" }, { "folderId", "7" }, { "folderPath", "/Deliverables/Sheets" }, { "region", "us1" },
                    { "Id", "5" }, { "fields", "[]" }, { "sessionId", "123-456-789" }, { "createNewVersion", "true" },
                    { "isUrl", "false" }, { "targetFolderPath", "/Deliverables/Sheets" },
                    { "serverType", "ServerOnPrem" }, { "serverUrl", "https://sharepoint.invalid/sites/tower" }, { "credentials", "Windows" },
                    { "user", "spuser" }, { "password", "sppass" }, { "checkIn", "true" }, { "documentRootFolder", "Shared Documents" } }
            };
            // A provider adds one token for it that expires an hour from now; null leaves Tokens
            // empty, which the no-token test depends on.
            if (provider != null)
                config.Tokens.Add(new Token { Provider = provider, Name = provider, AuthToken = "token", AuthenticatedBy = "bim@example.com", Expires = DateTime.UtcNow.AddHours(1), Additional = "tower" });
            return config;
        }

        // A local HTTP server on a free port; handle answers each request, on a background thread.
        private static HttpListener Serve(out int port, Action<HttpListenerContext> handle)
        {
            // Port 0 lets the operating system pick a free port; the probe is stopped so
            // HttpListener can bind that number on 127.0.0.1.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    // GetContext throws once the listener is closed, which ends the background
                    // thread; requests are otherwise handled one at a time.
                    try { c = listener.GetContext(); } catch (Exception) { return; }
                    // The handler must finish the response itself; the callers do this by
                    // disposing a StreamWriter on the output stream.
                    handle(c);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        // Runs the Dropbox action with its two endpoints pointed at a local server answering through handle.
        private static bool ExecuteDropbox(TaskActionConfig config, Task task, Action<HttpListenerContext> handle, out string message)
        {
            var listener = Serve(out int port, handle);
            var action = TaskActionService.GetActionByName("Dropbox Upload");
            var clients = new[] { "_client", "_uploadClient" }.Select(n => action.GetType().GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(action)).ToArray();
            // Both clients must be of one type, because the BaseUrl property taken from the first
            // is read and set on both.
            var baseUrl = clients[0].GetType().GetProperty("BaseUrl");
            // The original URLs are kept so the finally block can restore them even when Execute
            // throws.
            var saved = clients.Select(c => baseUrl.GetValue(c)).ToArray();
            try
            {
                foreach (var client in clients)
                    baseUrl.SetValue(client, new Uri($"http://127.0.0.1:{port}"));
                return action.Execute(config, task, out message);
            }
            finally
            {
                for (int i = 0; i < clients.Length; i++)
                    baseUrl.SetValue(clients[i], saved[i]);
                listener.Close();
            }
        }

        /// <summary>
        /// Writes a small file under the given name into the folder from Plugins.TempFolder and
        /// returns a task whose only output is that file.
        /// </summary>
        private static Task TaskWith(string fileName)
        {
            string file = Path.Combine(Plugins.TempFolder(), fileName);
            File.WriteAllText(file, "sheet");
            return new Task { Id = 7, Name = "Export", ProjectName = "Tower", ProjectId = "p-1", OutputFiles = new List<string> { file } };
        }

        /// <summary>
        /// Calls Execute, or TestConfiguration when execute is false, and asserts failure; any
        /// exception is returned as its full text, so expected strings can match exception type
        /// names too.
        /// </summary>
        private static string Run(string name, string provider, bool execute)
        {
            var action = TaskActionService.GetActionByName(name);
            string file = Path.Combine(Plugins.TempFolder(), "A101.pdf");
            File.WriteAllText(file, "sheet");
            var task = new Task { Id = 7, Name = "Export", ProjectName = "Tower", ProjectId = "p-1", OutputFiles = new List<string> { file } };
            try
            {
                bool result;
                string message;
                if (execute)
                    result = action.Execute(Config(provider), task, out message);
                else
                    result = action.TestConfiguration(Config(provider), out message);
                Assert.False(result, message);
                return message;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Each row gives the action, the token provider (null for none), execute or only test the
        /// configuration, and a substring of the expected message; the configured hosts can't be
        /// reached, so each row ends at the action's first request.
        /// </summary>
        [Theory]
        [InlineData("BIM360 Upload", "BIM360", false, "NameResolutionFailure")]
        [InlineData("Box Upload", "Box", false, "NameResolutionFailure")]
        [InlineData("SharePoint Upload", null, false, "Unable to get digest value from SharePoint.  Exception: No such host is known")]
        [InlineData("Google Drive Upload", "GoogleDrive", false, "The selected Google Drive folder cannot be accessed.")]
        [InlineData("Egnyte Upload", "Egnyte", false, "The selected Egnyte folder cannot be accessed.")]
        [InlineData("Microsoft OneDrive Upload", "MicrosoftOffice365", false, "The selected OneDrive folder cannot be accessed.")]
        [InlineData("Microsoft Teams Upload", "MicrosoftOffice365", false, "The selected Teams folder cannot be accessed.")]
        [InlineData("BIMTrack Upload", "BIMTrack", false, "The selected BIMTrack hub cannot be accessed.")]
        [InlineData("Aconex Upload", "Aconex", true, "Refit.ApiRequestException: No such host is known")]
        [InlineData("Dropbox Upload", "Dropbox", true, "Unable to create requested folder")]
        [InlineData("Bluebeam Upload", "Bluebeam", true, "Unable to retrieve Bluebeam client id.")]
        [InlineData("Box Upload", "Box", true, "1 File(s) attempted to upload: 0 successful, 1 errors.")]
        public void ActionStopsAtTheUnreachableService(string name, string provider, bool execute, string expected)
        {
            Assert.Contains(expected, Run(name, provider, execute));
        }

        [Fact]
        public void ProjectWiseCheckInStopsAtTheMissingNativeLibrary()
        {
            // With no token and no execution, the message must show the server change taken from
            // the PROJECTWISE settings and then the failure to load the native library.
            string message = Run("ProjectWise Check in", null, false);
            Assert.Contains("Changing server to: pw.invalid", message);
            Assert.Contains("DllNotFoundException: dmscli.dll", message);
        }

        [Theory]
        [InlineData("Box Upload", "Box")]
        [InlineData("Dropbox Upload", "Dropbox")]
        [InlineData("Aconex Upload", "ACONEX")]
        public void UploadWithoutATokenStopsBeforeAnyRequest(string name, string expected)
        {
            // Without a token, the message names the provider, and the absence of the word host
            // shows that no name lookup was tried.
            string message = Run(name, null, false);
            Assert.Contains(expected, message);
            Assert.DoesNotContain("host", message);
        }

        // A site under a managed path: the uploaded file's list item is found by its FileRef, which
        // starts with the site's path, and gets the mapped properties.
        [Fact]
        public void SharePointUploadSetsTheMappedPropertiesOnASiteUnderAManagedPath()
        {
            // Filled on the listener thread and read by the test after Execute returns, so
            // additions are locked.
            var updates = new List<string>();
            const string d = "xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"";
            var listener = Serve(out int port, c =>
            {
                string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath), body = new StreamReader(c.Request.InputStream).ReadToEnd(), reply = null;
                // The item list reply returns FileRef /sites/tower/Drawings/A101.pdf with Id 3,
                // which is why the recorded update targets getItemByStringId('3').
                if (path.EndsWith("/_api/contextinfo")) reply = $"<d:GetContextWebInformation {d}><d:FormDigestValue>digest</d:FormDigestValue></d:GetContextWebInformation>";
                else if (path.EndsWith("/ListItemEntityTypeFullName")) reply = $"<d:ListItemEntityTypeFullName {d}>SP.Data.DrawingsItem</d:ListItemEntityTypeFullName>";
                else if (path.EndsWith("GetFolderByServerRelativeUrl('Drawings')")) reply = "{\"Exists\":true}";
                else if (path.Contains("/Files/add(")) reply = "";
                else if (path.EndsWith("/checkOutType")) reply = "{\"value\":2}";
                else if (path.EndsWith("/Items")) reply = $"<feed xmlns=\"http://www.w3.org/2005/Atom\" {d}><entry><content><properties><d:FileRef>/sites/tower/Drawings/A101.pdf</d:FileRef><d:Id>3</d:Id></properties></content></entry></feed>";
                else if (path.Contains("getItemByStringId")) { lock (updates) updates.Add(path + " " + body); reply = ""; }
                // Any path without a scripted reply gets 404 with an empty body.
                c.Response.StatusCode = reply == null ? 404 : 200;
                using (var writer = new StreamWriter(c.Response.OutputStream)) writer.Write(reply ?? "");
            });
            try
            {
                var config = Config(null);
                // serverUrl points at the listener under the managed path /sites/tower;
                // documentRootFolder names the Drawings library the folder check answers for.
                config.Parameters["serverUrl"] = $"http://127.0.0.1:{port}/sites/tower";
                config.Parameters["documentRootFolder"] = "Drawings";
                // The mapping applies to project Tower, matching the task's ProjectName, and maps
                // the sheet parameter SheetName to the Title column.
                config.MetadataMappings["Sharepoint"] = "<MappingSetup><ProjectMappings><ProjectMapping Name=\"Tower\"><Attribute From=\"SheetName\" To=\"Title\" /></ProjectMapping></ProjectMappings></MappingSetup>";
                string folder = Plugins.TempFolder(), file = Path.Combine(folder, "A101.pdf");
                File.WriteAllText(file, "sheet");
                // The .xml file beside the PDF supplies SheetName = Ground Floor, which the
                // mapping turns into Title.
                File.WriteAllText(file + ".xml", "<Sheet><Parameter Name=\"SheetName\" Value=\"Ground Floor\" /></Sheet>");
                var task = new Task { Id = 7, Name = "Export", ProjectName = "Tower", ProjectId = "p-1", OutputFiles = new List<string> { file, file + ".xml" } };

                Assert.True(TaskActionService.GetActionByName("SharePoint Upload").Execute(config, task, out string message), message);
                // Exactly one update is sent, carrying the entity type from the
                // ListItemEntityTypeFullName reply and the mapped Title.
                Assert.Equal(new[] { "/sites/tower/_api/web/lists/GetByTitle('Drawings')/getItemByStringId('3') { '__metadata': { 'type':'SP.Data.DrawingsItem'} , 'Title':'Ground Floor'}" }, updates);
            }
            finally
            {
                listener.Close();
            }
        }

        // Dropbox (its two endpoints pointed at a local listener) answers the upload once with a rate
        // limit: the upload waits the Retry-After seconds and goes again. The task log's link to the
        // folder named for the project carries the name HTML-escaped.
        [Fact]
        public void DropboxUploadWaitsOutARateLimitAndEscapesTheFolderLink()
        {
            // Counts upload requests: because of the post-increment, the first upload sees 0 and
            // gets 429 with Retry-After 1, and the second gets an id.
            int uploads = 0;
            var config = Config("Dropbox");
            // [Project] becomes the task's project name, R&D Tower, whose ampersand appears as
            // &amp; in the logged link.
            config.Parameters["targetFolder"] = "Deliverables/[Project]";
            var task = TaskWith("A101.pdf");
            task.ProjectName = "R&D Tower";

            Assert.True(ExecuteDropbox(config, task, c =>
            {
                string path = c.Request.Url.AbsolutePath, reply = "{}";
                if (path == "/2/files/upload" && uploads++ == 0) { c.Response.StatusCode = 429; c.Response.AddHeader("Retry-After", "1"); }
                else if (path == "/2/files/upload") reply = "{\"id\": \"id:A101\"}";
                using (var writer = new StreamWriter(c.Response.OutputStream)) writer.Write(reply);
            }, out string message), message);
            Assert.Equal(2, uploads);
            var action = TaskActionService.GetActionByName("Dropbox Upload");
            string log = action.GetType().GetField("_logging", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(action).ToString();
            Assert.Contains("<a href=\"https://dropbox.com/work//Deliverables/R&amp;D Tower\" target=", log);
        }

        // The Dropbox token is dropped from the configuration while the batch runs (its folder is being
        // checked): the parallel upload stops, and the action reports the counts and fails.
        [Fact]
        public void DropboxParallelUploadWhoseTokenCannotBeReloadedFails()
        {
            var config = Config("Dropbox");
            // Five minutes from expiry instead of the hour Config sets, so the token is near its
            // end during the batch.
            config.Tokens[0].Expires = DateTime.UtcNow.AddMinutes(5);
            bool result = ExecuteDropbox(config, TaskWith("A101.pdf"), c =>
            {
                // The token disappears when the folder is listed; every reply is an empty JSON
                // object.
                if (c.Request.Url.AbsolutePath == "/2/files/list_folder") config.Tokens.Clear();
                using (var writer = new StreamWriter(c.Response.OutputStream)) writer.Write("{}");
            }, out string message);
            Assert.False(result);
            Assert.Equal("Encountered Errors during upload. See logging for more details.", message);
        }

        // The Dropbox token nears its expiry and the configuration gets a new one while the batch runs:
        // the upload sends the new one.
        [Fact]
        public void DropboxUploadSendsTheReloadedToken()
        {
            var config = Config("Dropbox");
            config.Tokens[0].Expires = DateTime.UtcNow.AddMinutes(5);
            string sent = null;
            Assert.True(ExecuteDropbox(config, TaskWith("A101.pdf"), c =>
            {
                string path = c.Request.Url.AbsolutePath;
                // While the folder is listed, the configuration's token is replaced by one whose
                // AuthToken is fresh, and the following upload must carry it in its Authorization
                // header.
                if (path == "/2/files/list_folder") config.Tokens[0] = new Token { Provider = "Dropbox", AuthToken = "fresh", AuthenticatedBy = "bim@example.com", Expires = DateTime.UtcNow.AddHours(4) };
                if (path == "/2/files/upload") sent = c.Request.Headers["Authorization"];
                using (var writer = new StreamWriter(c.Response.OutputStream)) writer.Write("{}");
            }, out string message), message);
            Assert.Equal("Bearer fresh", sent);
        }

        // An empty target folder is the account's root, which Dropbox names "" (and rejects as "/").
        [Fact]
        public void DropboxUploadToTheRootFolder()
        {
            var config = Config("Dropbox");
            config.Parameters["targetFolder"] = "";
            string uploaded = null;
            Assert.True(ExecuteDropbox(config, TaskWith("A101.pdf"), c =>
            {
                string path = c.Request.Url.AbsolutePath, body = new StreamReader(c.Request.InputStream).ReadToEnd();
                if (path == "/2/files/upload") uploaded = c.Request.Headers["Dropbox-API-Arg"];
                // && binds tighter than ||, so uploads always succeed, folder listings succeed
                // only with path "", and any other request gets 400 with the root-folder error
                // text.
                bool ok = path == "/2/files/upload" || path == "/2/files/list_folder" && body.Contains("\"path\":\"\"");
                c.Response.StatusCode = ok ? 200 : 400;
                using (var writer = new StreamWriter(c.Response.OutputStream)) writer.Write(ok ? "{}" : "path: Specify the root folder as an empty string rather than as \"/\".");
            }, out string message), message);
            // The upload argument names the file /A101.pdf, with no folder segment before it.
            Assert.Equal("/A101.pdf", (string)Newtonsoft.Json.Linq.JObject.Parse(uploaded)["path"]);
        }

        // A file name with quotes and letters beyond ASCII reaches Dropbox whole, in a header of ASCII JSON.
        [Fact]
        public void DropboxUploadArgumentCarriesAnyFileName()
        {
            string arg = null;
            Assert.True(ExecuteDropbox(Config("Dropbox"), TaskWith("Flöor \"A\" Ω.pdf"), c =>
            {
                if (c.Request.Url.AbsolutePath == "/2/files/upload") arg = c.Request.Headers["Dropbox-API-Arg"];
                using (var writer = new StreamWriter(c.Response.OutputStream)) writer.Write("{}");
            }, out string message), message);
            // Every header character is below 0x7F, so the non-ASCII letters must travel as JSON
            // escapes; parsing returns the original name joined to Deliverables/Sheets.
            Assert.True(arg.All(ch => ch < 0x7F), arg);
            Assert.Equal("/Deliverables/Sheets/Flöor \"A\" Ω.pdf", (string)Newtonsoft.Json.Linq.JObject.Parse(arg)["path"]);
        }

        // A task definition asking for the metadata target sends the file to the hub and project that
        // the task's own parameters name.
        [Fact]
        public void BIM360UploadTakesTheHubAndProjectFromTheTask()
        {
            var config = Config("BIM360");
            // With useMetadataTarget set, the hub and project are taken from the task's
            // parameters, so the log must show b.metahub and b.metaproject rather than Config's
            // b.hub and b.project.
            config.Parameters["useMetadataTarget"] = "true";
            var task = TaskWith("A101.pdf");
            task.TaskParameters = new Dictionary<string, string> { { "Dalrafen.HubId", "b.metahub" }, { "Dalrafen.ExternalProjectId", "b.metaproject" } };
            var action = TaskActionService.GetActionByName("BIM360 Upload");
            // Execute fails at the unreachable service; the outcome is ignored because only the
            // log lines written before that are checked.
            try { action.Execute(config, task, out _); } catch (Exception) { }
            string log = action.GetType().GetField("_logging", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(action).ToString();
            Assert.Contains("Hub ID: b.metahub", log);
            Assert.Contains("Project ID: b.metaproject", log);
        }
    }
}
