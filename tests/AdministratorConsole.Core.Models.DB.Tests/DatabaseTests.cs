using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace AdministratorConsole.Core.Models.DB.Tests
{
    public class DatabaseTests : IClassFixture<SelvaTiaDatabase>
    {
        private readonly SelvaTiaDatabase _database;

        public DatabaseTests(SelvaTiaDatabase database)
        {
            _database = database;
        }

        // The SelvaTia schema comes from the model itself: CreateDatabase on the SQL Server
        // stand-in made every mapped table, and a project with its office and its user goes in
        // and comes back through the associations.
        [Fact]
        public void EveryTableExistsAndAProjectWithItsOfficeAndUserRoundTrips()
        {
            using (var context = new RevitDataContext(_database.ConnectionString))
            {
                foreach (var table in SelvaTiaSetup.TablesOf(context))
                {
                    // Reading selects every mapped column, so each table must exist with all of them.
                    ((IEnumerable)table).Cast<object>().ToList();
                }

                var office = new Office { Name = "London" };
                var project = new Project { ExternalId = Guid.NewGuid().ToString(), Name = "Tower", RevitServerVersion = "2024", Active = true, DateCreated = new DateTime(2024, 5, 1), Office = office };
                var user = NewUser("ada", "Ada");
                context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { Project = project, RevitUser = user });
                ((IRevitDataContext)context).SubmitChanges();
                Assert.True(project.Id > 0);
                Assert.Equal(office.Id, project.OfficeId);
            }

            using (IRevitDataContext context = new RevitDataContext(_database.ConnectionString))
            {
                var project = context.Projects.Single(p => p.Name == "Tower");
                Assert.Equal("London", project.Office.Name);
                Assert.Equal(new DateTime(2024, 5, 1), project.DateCreated);
                var user = project.ProjectRevitUsers.Single().RevitUser;
                Assert.Equal("ada@example.com", user.Email);
                Assert.Equal(project.Id, user.ProjectRevitUsers.Single().ProjectId);
                Assert.Same(user, context.RevitUsers.Single(u => u.RevitUsername == "ada"));
            }
        }

        // An archive request names its user by external id, or "API": a user's request mails the
        // user found in the database, an API request mails nobody, an unknown user is not valid.
        [Fact]
        public void ArchiveSettingsTellApiRequestsFromUsersAndFindTheUser()
        {
            var user = NewUser("grace", "Grace");
            using (var context = new RevitDataContext(_database.ConnectionString))
            {
                context.RevitUsers.InsertOnSubmit(user);
                context.SubmitChanges();
            }

            var byUser = new ArchiveSettings(user.ExternalId);
            Assert.True(byUser.SendEmail);
            Assert.Equal("grace@example.com", byUser.UserEmail);
            Assert.Equal("Grace", byUser.UserFirstName);

            var byApi = new ArchiveSettings("API");
            Assert.True(byApi.IsValid);
            Assert.False(byApi.SendEmail);
            Assert.Equal("API", byApi.UserEmail);

            Assert.False(new ArchiveSettings(Guid.NewGuid().ToString()).IsValid);
        }

        // The monitoring service's weekly backup (018 SelvaTiaBackupManager) runs the schema's
        // RunSelvaTiaBackup as it does: a stored procedure call with its ServerProcess row and the
        // backup file; the file is written and the row completed, which the next week's check reads.
        // (The manager itself stops before the call under Mono: the machine-level TEMP it reads is
        // Windows' registry.)
        [Fact]
        public void TheBackupProcedureWritesTheBackupAndCompletesItsServerProcess()
        {
            var job = new ServerProcess { ActionType = "SelvaTiaBackup", Created = DateTime.Now, Status = "", CreatedBy = "monitor" };
            using (var context = new RevitDataContext(_database.ConnectionString))
            {
                context.ServerProcesses.InsertOnSubmit(job);
                context.SubmitChanges();
            }
            var backup = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bak");
            using (var connection = new SqlConnection(_database.ConnectionString))
            using (var command = new SqlCommand("RunSelvaTiaBackup", connection) { CommandType = CommandType.StoredProcedure })
            {
                command.Parameters.Add("@ServerProcessId", SqlDbType.Int).Value = job.Id;
                command.Parameters.Add("@BackupLocation", SqlDbType.NVarChar).Value = backup;
                connection.Open();
                command.ExecuteNonQuery();
            }
            try
            {
                Assert.True(new FileInfo(backup).Length > 0);
                using (var context = new RevitDataContext(_database.ConnectionString))
                {
                    var done = context.ServerProcesses.Single(p => p.Id == job.Id);
                    Assert.Equal("Completed", done.Status);
                    Assert.NotNull(done.Completed);
                }
            }
            finally { File.Delete(backup); }
        }

        private static RevitUser NewUser(string username, string firstname)
        {
            return new RevitUser { InternalId = Guid.NewGuid().ToString(), ExternalId = Guid.NewGuid().ToString(), Email = username + "@example.com", Firstname = firstname, Lastname = "Test", RevitUsername = username, AutodeskId = "", DateCreated = new DateTime(2024, 5, 2) };
        }
    }
}
