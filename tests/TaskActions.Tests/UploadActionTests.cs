using System;
using System.Collections.Generic;
using System.IO;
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
            if (provider != null)
                config.Tokens.Add(new Token { Provider = provider, Name = provider, AuthToken = "token", AuthenticatedBy = "bim@example.com", Expires = DateTime.UtcNow.AddHours(1), Additional = "tower" });
            return config;
        }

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
            string message = Run(name, null, false);
            Assert.Contains(expected, message);
            Assert.DoesNotContain("host", message);
        }
    }
}
