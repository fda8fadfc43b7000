/*
 * Exercises the task-action plug-ins through TaskActionService's static registry, which the
 * Plugins fixture fills, with an FtpServer fixture shared by the class. Each test writes the
 * task's output files into fresh temporary folders and builds a TaskActionConfig whose Parameters
 * are the action's settings. It then checks the files the action leaves behind and the message it
 * returns. Covered are lookup by name, Move/Copy Files with the [Project] and [Metadata:...]
 * folder placeholders and its configuration checks, Post to FTP uploads and listings, and Run
 * Script File's trusted-path rule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaskActionAPI;
using Xunit;

namespace TaskActions.Tests
{
    /// <summary>
    /// IClassFixture gives one instance of each fixture per class; Plugins is not kept, but
    /// constructing it loads the plug-ins before any test runs.
    /// </summary>
    public class TaskActionTests : IClassFixture<Plugins>, IClassFixture<FtpServer>
    {
        private readonly FtpServer _ftp;

        public TaskActionTests(Plugins plugins, FtpServer ftp)
        {
            _ftp = ftp;
        }

        private static Task NewTask(params string[] files)
        {
            // These are the values that placeholders and script arguments resolve to, for example
            // [Project] becomes "Tower".
            return new Task { Id = 7, Name = "Export", ProjectName = "Tower", ProjectId = "p-1", Server = "srv", OutputFiles = files.ToList() };
        }

        private static string WriteFile(string folder, string name, string content)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void LoaderListsEveryActionByName()
        {
            // Fifteen names; comparing the count below also rules out any extra loaded action.
            var names = new[] { "BIM360 Upload", "Aconex Upload", "Google Drive Upload", "SharePoint Upload", "Egnyte Upload", "Box Upload",
                "Dropbox Upload", "Microsoft OneDrive Upload", "Microsoft Teams Upload", "Bluebeam Upload", "BIMTrack Upload",
                "Post to FTP", "Move/Copy Files", "Run Script File", "ProjectWise Check in" };

            Assert.Equal(names.Length, TaskActionService.GetActionCount());
            foreach (var name in names)
                Assert.Equal(name, TaskActionService.GetActionByName(name).GetName());
            // Lookup ignores case and returns the same action instance.
            Assert.Same(TaskActionService.GetActionByName("Post to FTP"), TaskActionService.GetActionByName("post to ftp"));
            // An unknown name gives null rather than throwing.
            Assert.Null(TaskActionService.GetActionByName("Fax"));
        }

        [Fact]
        public void CopyFilesIntoTheProjectsFolderKeepsTheOriginals()
        {
            string source = Plugins.TempFolder(), target = Plugins.TempFolder();
            var task = NewTask(WriteFile(source, "A101.pdf", "sheet"), WriteFile(source, "A102.pdf", "sheet 2"));
            // [Project] is replaced by the task's ProjectName, so the files should land in
            // target/Tower.
            var config = Plugins.Config(new Dictionary<string, string> { { "moveOrCopy", "Copy" }, { "targetFolder", Path.Combine(target, "[Project]") } });

            // The action's message is used as the assertion text so a failure shows its reason.
            Assert.True(TaskActionService.GetActionByName("Move/Copy Files").Execute(config, task, out string message), message);

            Assert.Equal("sheet 2", File.ReadAllText(Path.Combine(target, "Tower", "A102.pdf")));
            Assert.True(File.Exists(Path.Combine(target, "Tower", "A101.pdf")));
            // Copy leaves the source file in place.
            Assert.True(File.Exists(Path.Combine(source, "A101.pdf")));
        }

        [Fact]
        public void MoveFilesIntoFoldersNamedByTheirMetadata()
        {
            string source = Plugins.TempFolder(), target = Plugins.TempFolder();
            // A101.xml, sitting beside A101.pdf, supplies the Discipline value for the PDF.
            var task = NewTask(WriteFile(source, "A101.pdf", "sheet"),
                WriteFile(source, "A101.xml", "<Sheet><Parameter Name=\"Discipline\" Value=\"Architecture\" /></Sheet>"));
            var config = Plugins.Config(new Dictionary<string, string> { { "moveOrCopy", "Move" }, { "targetFolder", Path.Combine(target, "[Metadata:Discipline]") } });

            Assert.True(TaskActionService.GetActionByName("Move/Copy Files").Execute(config, task, out string message), message);

            // [Metadata:Discipline] resolved to "Architecture" from the XML.
            Assert.Equal("sheet", File.ReadAllText(Path.Combine(target, "Architecture", "A101.pdf")));
            Assert.False(File.Exists(Path.Combine(source, "A101.pdf")));
            // The metadata XML itself is not carried into the target.
            Assert.False(File.Exists(Path.Combine(target, "Architecture", "A101.xml")));
        }

        [Fact]
        public void MoveCopyConfigurationListsChildFoldersAndChecksTheTarget()
        {
            string target = Plugins.TempFolder();
            Directory.CreateDirectory(Path.Combine(target, "Issued", "Sheets"));
            Directory.CreateDirectory(Path.Combine(target, "Models"));
            var action = TaskActionService.GetActionByName("Move/Copy Files");
            var config = Plugins.Config(new Dictionary<string, string> { { "targetFolder", target } });

            // Expected paths use the platform's separator, so the test works on any OS.
            string sep = Path.DirectorySeparatorChar.ToString();
            // A JSON array of paths relative to the target, each starting with a separator, in the
            // order \Issued, \Issued\Sheets, \Models.
            Assert.Equal("[\"" + sep + "Issued\",\"" + sep + "Issued" + sep + "Sheets\",\"" + sep + "Models\"]",
                action.ExecuteMethod(config, "getAllChildFolders", out string log));

            Assert.True(action.TestConfiguration(config, out string message), message);
            // Only the two folders remain, so the configuration test created nothing in the
            // target.
            Assert.Equal(2, Directory.GetFileSystemEntries(target).Length);
            config.Parameters["targetFolder"] = Path.Combine(target, "missing");
            // A target folder that does not exist fails the check.
            Assert.False(action.TestConfiguration(config, out message));
        }

        private TaskActionConfig FtpConfig(string folder)
        {
            // The port is appended to the server as host:port.
            return Plugins.Config(new Dictionary<string, string> {
                { "server", "127.0.0.1:" + _ftp.Port }, { "user", _ftp.User }, { "password", _ftp.Password }, { "folder", folder } });
        }

        [Fact]
        public void FtpUploadCreatesTheFolderAndCarriesTheFiles()
        {
            string source = Plugins.TempFolder();
            var task = NewTask(WriteFile(source, "A101.pdf", "sheet"), WriteFile(source, "model.nwc", "model"));
            var action = TaskActionService.GetActionByName("Post to FTP");

            // "/[Project]" becomes "/Tower", which does not exist yet on the server.
            Assert.True(action.Execute(FtpConfig("/[Project]"), task, out string message), message);
            Assert.Equal("sheet", File.ReadAllText(Path.Combine(_ftp.Root, "Tower", "A101.pdf")));
            Assert.Equal("model", File.ReadAllText(Path.Combine(_ftp.Root, "Tower", "model.nwc")));

            Assert.True(action.TestConfiguration(FtpConfig("/Tower"), out message), message);
            // Listing the folder shows the file uploaded above.
            Assert.Contains("A101.pdf", message);
        }

        [Fact]
        public void FtpConfigurationTestTellsFoldersFromFilesWhoseNamesEndTheSame()
        {
            // The folder "SiteNotes" and the file "Notes" share the ending "Notes", so each must
            // still be listed in its own section.
            Directory.CreateDirectory(Path.Combine(_ftp.Root, "Listing", "SiteNotes"));
            File.WriteAllText(Path.Combine(_ftp.Root, "Listing", "Notes"), "notes");

            Assert.True(TaskActionService.GetActionByName("Post to FTP").TestConfiguration(FtpConfig("/Listing"), out string message), message);
            string nl = Environment.NewLine;
            // Exact layout: each heading on its own line, names indented by two spaces, and a
            // blank line between the sections.
            Assert.Contains("Sub-Folder(s): " + nl + "  SiteNotes" + nl + nl + "File(s): " + nl + "  Notes" + nl, message);
        }

        [Fact]
        public void FtpConfigurationTestRefusesAMissingFolderAndAMissingServer()
        {
            var action = TaskActionService.GetActionByName("Post to FTP");

            Assert.False(action.TestConfiguration(FtpConfig("/nowhere"), out string message));
            Assert.Contains("The folder does not exist: /nowhere", message);

            var config = FtpConfig("/");
            // An empty server is refused with its own message.
            config.Parameters["server"] = "";
            Assert.False(action.TestConfiguration(config, out message));
            Assert.Contains("You must specify a server!", message);
        }

        [Fact]
        public void RunScriptCallsATrustedScriptWithTheTaskAndRefusesOthers()
        {
            string trusted = Plugins.TempFolder(), other = Plugins.TempFolder();
            string output = WriteFile(Plugins.TempFolder(), "A101.pdf", "sheet");
            // The script writes its first four arguments joined by "|" to args.txt, then appends
            // the contents of the file named by its fifth argument.
            string script = WriteFile(trusted, "post.sh", "#!/bin/sh\necho \"$1|$2|$3|$4\" > args.txt\ncat \"$5\" >> args.txt\n");
            // Sets the execute bit so the script can be started directly.
            System.Diagnostics.Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            var action = TaskActionService.GetActionByName("Run Script File");
            var config = Plugins.Config(new Dictionary<string, string> { { "scriptFile", script }, { "timeoutSeconds", "30" } });
            config.SecurityManifestName = "PostTask";
            config.SecurityRequiresTrustedPaths = true;
            config.SecurityTrustedPaths = new List<string> { trusted };

            Assert.True(action.Execute(config, NewTask(output), out string message), message);
            // Finding args.txt in the script's folder shows the script runs there; the fifth
            // argument is a file listing the task's output paths, one per line.
            Assert.Equal("7|Export|srv|Tower\n" + output + "\n", File.ReadAllText(Path.Combine(trusted, "args.txt")));

            // The script's folder is no longer listed as trusted, so the same run is refused.
            config.SecurityTrustedPaths = new List<string> { other };
            Assert.False(action.Execute(config, NewTask(output), out message));
            Assert.Contains("The script cannot be ran as it is not in a trusted path", message);
        }
    }
}
