using System;
using System.IO;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Tests;
using CentralServerWebServices.Tests;
using Xunit;

namespace DalrafenAdmin.Tests
{
    /// <summary>
    /// Each verb run through the tool's Main against 009's own REST API (WebApiHost), signed in as
    /// an administrator with the tool's configured client id. Verbs that end by waiting for a key
    /// (Console.ReadKey) return 2 without a console once their work is done, so the server's
    /// database is what is checked.
    /// </summary>
    public class ServerVerbTests : WebServicesTest, IDisposable
    {
        private readonly WebApiHost _host = new WebApiHost();
        private readonly string _admin;

        public ServerVerbTests(CoreDatabase database) : base(database)
        {
            // The tool's default APIClientId (Properties/Settings1).
            SetSetting("Client ID", "YOUR_API_CLIENT_ID");
            _admin = Guid.NewGuid().ToString("N") + "@example.com";
            Database.AddUser(_admin, "pw", administrator: true);
        }

        private int Run(params string[] args)
        {
            return CommandLineTests.Run(args.Concat(new[] { "-s", _host.Address, "-u", _admin, "-p", "pw" }).ToArray());
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        // list, pause and resume: GET TaskServer (all or by name), then PATCH TaskServer per server.
        [Fact]
        public void ListPauseAndResumeTaskServers()
        {
            var processor = new TaskProcessor { Server = "TASKHOST4", Name = "ExtractionProcess", DalrafenVersion = "3.2.130", MaxNumberOfProcesses = 1, MaxMemoryConsumption = 1024 };
            Submit(c => c.TaskProcessors.InsertOnSubmit(processor));

            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Run("list", "TASKHOST4");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Found 1 Task Server(s):", output.ToString());
            Assert.Contains("ExtractionProcess", output.ToString());

            Assert.Equal(0, Run("pause", "TASKHOST4"));
            Assert.True(Read(c => c.TaskProcessors.Single(p => p.Id == processor.Id).IsPaused));
            Assert.Equal(0, Run("resume", "ALL"));
            Assert.False(Read(c => c.TaskProcessors.Single(p => p.Id == processor.Id).IsPaused));
            Assert.Equal(2, Run("pause", "NOSUCHHOST"));
        }

        // taskstart: POST Task/{id} creates the definition's task.
        [Fact]
        public void TaskStartCreatesTheTasks()
        {
            var schedule = AddTaskSchedule(AddProject("Slipway"), "Audit", "Project");

            Run("taskstart", schedule.Id.ToString());

            Assert.Equal("Slipway", Read(c => c.Tasks.Single(t => t.DefinitionId == schedule.Id)).Target);
        }

        // archive: the project is found by name (GET Projects/name=...), then POST ArchiveProject/{id}.
        [Fact]
        public void ArchiveRequestsTheProjectsArchive()
        {
            var project = AddProject("Granary");

            Run("archive", "granary", "/archive/granary", "--includeartifacts");

            Assert.Equal("ProjectArchive", Read(c => c.ServerProcesses.Single(p => p.ProjectId == project.Id)).ActionType);
            Assert.Equal("True", Read(c => c.ProjectSettings.Single(s => s.ProjectId == project.Id && s.Name == "ArchiveArtifacts")).Value);
        }

        // addproject: POST Project with the tool's project details, its name's invalid characters swapped for '_'.
        [Fact]
        public void AddProjectCreatesTheProject()
        {
            var folder = Database.NewFolder();

            Run("addproject", "Lighthouse", "LH-7", "File", folder);

            var project = Read(c => c.Projects.Single(p => p.Name == "Lighthouse"));
            Assert.Equal("LH-7", project.Number);

            // A name holding a character the tool swaps out is sent with '_' in its place.
            Run("addproject", "Quay 3/North", "Q-3", "File", Database.NewFolder());
            Assert.Equal("Q-3", Read(c => c.Projects.Single(p => p.Name == "Quay 3_North")).Number);
        }
    }
}
