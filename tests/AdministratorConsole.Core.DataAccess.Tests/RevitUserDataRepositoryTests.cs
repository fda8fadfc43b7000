/*
 * Checks RevitUserDataRepository against a fresh database for each test, which the shared server
 * fixture makes with NewDatabase. Each test first seeds rows, either through the repository or
 * through Submit on its own data context. It then opens a new repository for each phase, so every
 * phase reads what the database holds rather than what an earlier context tracked. A final raw
 * RevitDataContext then checks which rows remain.
 */
using System;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace AdministratorConsole.Core.DataAccess.Tests
{
    public class RevitUserDataRepositoryTests : SelvaTiaTest
    {
        /// <summary>
        /// The server fixture is shared by every test in the collection, and each test asks it for
        /// its own database.
        /// </summary>
        public RevitUserDataRepositoryTests(SelvaTiaServer server) : base(server)
        {
        }

        // A user goes in, is found by id, external id and e-mail (trimmed, any case), records a
        // login, and is deleted together with its roles and project links.
        [Fact]
        public void UserIsCreatedFoundLoggedInAndDeletedWithItsLinks()
        {
            // NewDatabase also repoints the global connection strings at this database, so it must
            // run before any repository is made.
            string connectionString = _server.NewDatabase();
            // The user is not inserted yet; Insert must set user.Id, which the role and project
            // links below depend on.
            var user = NewUser("grace");
            using (var repository = new RevitUserDataRepository(connectionString))
            {
                Assert.True(repository.Insert(user));
            }
            Submit(connectionString, context =>
            {
                context.RevitUserRoles.InsertOnSubmit(new RevitUserRole { RevitUserId = user.Id, UserRole = new UserRole { Type = "Administrator" } });
                // NewProject's row goes in through the association; the project must outlive the
                // user's deletion, as the last block checks.
                context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { RevitUserId = user.Id, Project = NewProject("P") });
            });

            using (var repository = new RevitUserDataRepository(connectionString))
            {
                // Spaces and upper case around the e-mail still find the user, so the lookup trims
                // and ignores case.
                Assert.Equal(user.Id, repository.GetUserByEmail(" GRACE@example.com ").Id);
                Assert.Equal(user.Id, repository.GetUser(user.ExternalId).Id);
                Assert.Equal(user.InternalId, repository.GetUserInternalId(user.ExternalId));
                Assert.Equal("Administrator", repository.GetRolesByUserExternalId(user.ExternalId).Single().Type);
                // Logging in twice makes the second call move the first login time into
                // DatePreviouslyLoggedIn, which is checked below.
                Assert.True(repository.UpdateDateLastLoggedIn(user.Id));
                Assert.True(repository.UpdateDateLastLoggedIn(user.Id));
            }

            using (var repository = new RevitUserDataRepository(connectionString))
            {
                var stored = repository.GetUser(user.Id);
                Assert.NotNull(stored.DatePreviouslyLoggedIn);
                Assert.True(stored.DateLastLoggedIn >= stored.DatePreviouslyLoggedIn);
                repository.Delete(user.Id);
            }

            using (var context = new RevitDataContext(connectionString))
            {
                // Deleting the user removes the role links and project links with it. The linked
                // project stays, so exactly one project is left.
                Assert.Empty(context.RevitUsers);
                Assert.Empty(context.RevitUserRoles);
                Assert.Empty(context.ProjectRevitUsers);
                Assert.Single(context.Projects);
            }
        }

        // Task notices go to the project's task coordinators, direct or through a group, and with
        // includeAdmins to its administrators; users who opted out of e-mail are dropped.
        [Fact]
        public void TaskNoticesReachCoordinatorsAndAdministratorsWhoReceiveEmail()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            // The quiet user has opted out of e-mail, and the other user is linked to nothing, so
            // neither should be notified.
            RevitUser coordinator = NewUser("coord"), grouped = NewUser("grouped"), admin = NewUser("admin"), optedOut = NewUser("quiet", receivesEmails: false), other = NewUser("other");
            Submit(connectionString, context =>
            {
                context.ProjectTaskCoordinators.InsertOnSubmit(new ProjectTaskCoordinator { Project = project, RevitUser = coordinator });
                context.ProjectTaskCoordinators.InsertOnSubmit(new ProjectTaskCoordinator { Project = project, RevitUser = optedOut });
                var group = new UserGroup { ExternalId = Guid.NewGuid().ToString(), Name = "Coordinators" };
                context.UserGroupRevitUsers.InsertOnSubmit(new UserGroupRevitUser { UserGroup = group, RevitUser = grouped });
                context.ProjectTaskCoordinatorGroups.InsertOnSubmit(new ProjectTaskCoordinatorGroup { UserGroup = group, Project = project });
                context.ProjectAdministrators.InsertOnSubmit(new ProjectAdministrator { Project = project, RevitUser = admin });
                // The other user has no link row to carry it in, so it is inserted directly.
                context.RevitUsers.InsertOnSubmit(other);
            });

            using (var repository = new RevitUserDataRepository(connectionString))
            {
                // Without includeAdmins only coordinators count: the direct one and the one in the
                // group. The opted-out coordinator is dropped, and names are sorted because order
                // is not part of the result.
                Assert.Equal(new[] { "coord", "grouped" }, repository.GetTaskUsersToNotify(project.Id).Select(u => u.RevitUsername).OrderBy(n => n));
                Assert.Equal(new[] { "admin", "coord", "grouped" }, repository.GetTaskUsersToNotify(project.Id, true, UserNotificationType.Warning_Note).Select(u => u.RevitUsername).OrderBy(n => n));
                // Only the known opted-out address is removed. The stranger's address matches no
                // user and is kept, and the input order is preserved.
                Assert.Equal(new[] { "other@example.com", "stranger@example.com" },
                    repository.RemoveEmailOptOutUsers(new[] { "other@example.com", "quiet@example.com", "stranger@example.com" }, UserNotificationType.Warning_Note));
            }
        }
    }
}
