/*
 * Each test asks the shared server for a new database, seeds rows through Submit, then drives a
 * repository and checks what it reads back. Fresh repository or context instances are used for
 * some reads, so those checks see what reached the database rather than state held by the
 * repository that wrote it.
 */
using System;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace AdministratorConsole.Core.DataAccess.Tests
{
    public class OfficeAndLogTests : SelvaTiaTest
    {
        public OfficeAndLogTests(SelvaTiaServer server) : base(server)
        {
        }

        // An office goes in, is found by name (trimmed, any case), is renamed, takes and loses a
        // coordinator, and is deleted; only coordinators not yet assigned are offered.
        [Fact]
        public void OfficeIsCreatedRenamedStaffedAndDeleted()
        {
            string connectionString = _server.NewDatabase();
            var coordinator = new RevitUser { InternalId = "i1", ExternalId = "e1", Email = "c@example.com", Firstname = "C", Lastname = "C", RevitUsername = "c", AutodeskId = "", DateCreated = DateTime.Now };
            var plainUser = new RevitUser { InternalId = "i2", ExternalId = "e2", Email = "u@example.com", Firstname = "U", Lastname = "U", RevitUsername = "u", AutodeskId = "", DateCreated = DateTime.Now };
            Submit(connectionString, context =>
            {
                // The role type is padded with spaces, so the unassigned-users check below passes
                // only if the repository matches coordinators with the surrounding spaces ignored;
                // plainUser has no role at all and must never be offered.
                context.RevitUserRoles.InsertOnSubmit(new RevitUserRole { RevitUser = coordinator, UserRole = new UserRole { Type = " Project Coordinator " } });
                context.RevitUsers.InsertOnSubmit(plainUser);
            });

            var repository = new OfficeRepository(connectionString);
            Office office = repository.Insert(new Office { Name = "London" });
            // Insert hands back the entity carrying the key the database assigned.
            Assert.True(office.Id > 0);
            Assert.Equal(office.Id, repository.GetByName(" LONDON ").Id);
            repository.Update(office.Id, "Leeds");
            // After the rename, exactly one candidate is expected: the coordinator, not plainUser.
            Assert.Equal(new[] { coordinator.Id }, repository.GetOfficeUnasignedUsers(office.Id).Select(u => u.Id));

            repository.AssignUserToOffice(office.Id, coordinator.Id);
            Assert.Empty(repository.GetOfficeUnasignedUsers(office.Id));
            Assert.Equal("Leeds", new OfficeRepository(connectionString).GetByUserId(coordinator.Id).Single().Name);

            // The assignment is removed by its own Id, read from a fresh context where Single
            // proves exactly one exists, before the office itself is deleted.
            repository.DeleteUserAssignmentToOffice(new RevitDataContext(connectionString).OfficeRevitUsers.Single().Id);
            repository.Delete(office);
            Assert.Empty(new OfficeRepository(connectionString).GetAll());
        }

        // Audit entries are kept per project and read back by whole days.
        [Fact]
        public void LogEntriesAreReadBackPerProjectAndDay()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
            });
            var repository = new LogDataRepository(connectionString);
            // Of these three entries, only the first two carry the project; bob's has none.
            repository.Insert(new Log { DateLogged = new DateTime(2024, 5, 1, 9, 0, 0), Username = "ada", Action = "Login", ProjectId = project.Id });
            repository.Insert(new Log { DateLogged = new DateTime(2024, 5, 3, 23, 59, 0), Username = "ada", Action = "Edit", ProjectId = project.Id });
            repository.Insert(new Log { DateLogged = new DateTime(2024, 5, 3, 10, 0, 0), Username = "bob", Action = "Login" });

            // With both bounds null every entry of the project comes back, in insertion order, and
            // bob's entry is left out.
            Assert.Equal(new[] { "Login", "Edit" }, repository.GetAllProjectLogs(project.Id, null, null).Select(l => l.Action));
            // The end bound of 08:00 on May 3 still yields the 23:59 entry, so the end is widened
            // to the whole day; May 1 falls before the start.
            Assert.Equal(new[] { "Edit" }, repository.GetAllProjectLogs(project.Id, new DateTime(2024, 5, 2), new DateTime(2024, 5, 3, 8, 0, 0)).Select(l => l.Action));
            // A start at 12:00 still yields bob's 10:00 entry, so the start is taken from the
            // day's beginning; server logs include entries without a project, and ada's May 1
            // entry is excluded.
            Assert.Equal(new[] { "ada", "bob" }, repository.GetAllServerLogs(new DateTime(2024, 5, 3, 12, 0, 0), null).Select(l => l.Username).OrderBy(n => n));
        }
    }
}
