/*
 * Runs the project data-access classes against a real database server, and each test asks the
 * shared SelvaTiaServer fixture for a database of its own. Rows are seeded either through a
 * repository followed by Save or through the inherited Submit helper on a data context. The tests
 * then open new repository or context instances, so each assertion reads what was committed rather
 * than objects still tracked in memory. Repositories take the central connection string plus a
 * server connection string whose database name is the literal [DatabaseName] token; the last test
 * reaches a per-project database through that second string.
 */
using System;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace AdministratorConsole.Core.DataAccess.Tests
{
    /// <summary>
    /// Inherits _server, NewProject, NewUser and Submit from SelvaTiaTest; every test here uses
    /// them to build its own database and seed rows.
    /// </summary>
    public class ProjectDataRepositoryTests : SelvaTiaTest
    {
        /// <summary>
        /// xUnit supplies the SelvaTiaServer instance through this constructor, and the base class
        /// keeps it as _server.
        /// </summary>
        public ProjectDataRepositoryTests(SelvaTiaServer server) : base(server)
        {
        }

        // A project goes in, is found by id, external id and name, changes its working folder,
        // drops out of the default list when deactivated, and goes away with its user links.
        [Fact]
        public void ProjectIsCreatedReadUpdatedDeactivatedAndDeleted()
        {
            // A database made for this test alone means no other test's rows can appear, which the
            // empty and single-item assertions further down depend on.
            string connectionString = _server.NewDatabase();
            var project = NewProject("Tower");
            // The link row references the same unsaved project object, so one Save stores the
            // project, the new user and the link together; Save is expected to return true.
            using (var repository = new ProjectDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")))
            {
                repository.Insert(project);
                repository.Insert(new ProjectRevitUser { Project = project, RevitUser = NewUser("ada") });
                Assert.True(repository.Save());
            }

            // A new repository instance, so the lookups below query the database instead of
            // reusing entities the first instance inserted.
            using (var repository = new ProjectDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")))
            {
                Assert.Equal("Tower", repository.GetProject(project.Id).Name);
                Assert.Equal(project.Id, repository.GetProject(project.ExternalId).Id);
                // The name is passed padded and in lower case, and the test expects it to match
                // the stored project regardless.
                Assert.Equal(project.Id, repository.GetProjectByName(" tower ").Id);
                Assert.True(repository.UpdateWorkingFolder(project.ExternalId, @"D:\Projects"));
                // The user's ExternalId is reached through the project's ProjectRevitUsers, which
                // should hold only the one link inserted above; Single throws if there are zero or
                // several.
                Assert.Equal("ada", repository.GetProjectUser(project.ExternalId, repository.GetProject(project.Id).ProjectRevitUsers.Single().RevitUser.ExternalId).RevitUser.RevitUsername);

                // With the project inactive, the parameterless call is expected to return nothing,
                // while passing true brings the inactive project back.
                repository.SetActive(project.Id, false);
                Assert.Empty(repository.GetAllProjects());
                Assert.Single(repository.GetAllProjects(true));
            }

            // A third instance shows that the working folder change was persisted and not only
            // held by the previous repository.
            using (var repository = new ProjectDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")))
            {
                Assert.Equal(@"D:\Projects", repository.GetProject(project.Id).WorkingFolder);
                // The project is deleted by its external id, with null as the second argument; the
                // next block checks that both the project and its user links are gone.
                repository.Delete(project.ExternalId, null);
            }

            using (var repository = new ProjectDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")))
            {
                Assert.Null(repository.GetProject(project.Id));
                // The link table is counted through a separate data context, so the check does not
                // depend on how the repository itself filters rows.
                Assert.Equal(0, new RevitDataContext(connectionString).ProjectRevitUsers.Count());
            }
        }

        // A hub project that a project is already linked to is no longer offered as available.
        [Fact]
        public void HubProjectsAlreadyLinkedToAProjectAreNotAvailable()
        {
            string connectionString = _server.NewDatabase();
            var linked = NewProject("Linked");
            // The project's ExternalProjectId equals the SkyscraperId of the first hub project,
            // and this match is the only thing that links the two.
            linked.ExternalProjectId = "b.linked";
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(linked);
                // Both hub projects have the same HubType, so filtering by type alone cannot
                // exclude the linked one.
                context.SkyscraperProjects.InsertOnSubmit(new SkyscraperProject { SkyscraperId = "b.linked", Name = "Linked", HubType = "BIM360", InitialScanDate = DateTime.Now });
                context.SkyscraperProjects.InsertOnSubmit(new SkyscraperProject { SkyscraperId = "b.free", Name = "Free", HubType = "BIM360", InitialScanDate = DateTime.Now });
            });

            // Only the hub project that no project references is expected; ids are compared as an
            // ordered sequence of one element.
            Assert.Equal(new[] { "b.free" }, new SkyscraperProjectDataAccess(connectionString).GetAllAvailable("BIM360").Select(p => p.SkyscraperId));
        }

        // Administrators reach every project; users the ones they or their groups are assigned to;
        // project coordinators also every project that is not secure. The reporting feed follows.
        [Fact]
        public void UsersReachOnlyTheProjectsTheirRolesAndAssignmentsGrant()
        {
            string connectionString = _server.NewDatabase();
            // Open is not secure; Secure and Grouped are. The member reaches Secure through a
            // direct assignment and Grouped only through a group.
            Project open = NewProject("Open"), secure = NewProject("Secure", secure: true), grouped = NewProject("Grouped", secure: true);
            RevitUser admin = NewUser("admin"), coordinator = NewUser("coord"), member = NewUser("member"), outsider = NewUser("outsider");
            Submit(connectionString, context =>
            {
                // Roles are told apart by their Type strings. The role objects, and the admin and
                // coordinator users, are inserted through the RevitUserRole rows that reference
                // them.
                var adminRole = new UserRole { Type = "Administrator" };
                var coordinatorRole = new UserRole { Type = "Project Coordinator" };
                context.RevitUserRoles.InsertOnSubmit(new RevitUserRole { RevitUser = admin, UserRole = adminRole });
                context.RevitUserRoles.InsertOnSubmit(new RevitUserRole { RevitUser = coordinator, UserRole = coordinatorRole });
                context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { Project = secure, RevitUser = member });
                var group = new UserGroup { ExternalId = Guid.NewGuid().ToString(), Name = "Team" };
                context.UserGroupRevitUsers.InsertOnSubmit(new UserGroupRevitUser { UserGroup = group, RevitUser = member });
                context.UserGroupProjects.InsertOnSubmit(new UserGroupProject { UserGroup = group, Project = grouped });
                // Open and the outsider are inserted on their own because no link row references
                // them.
                context.Projects.InsertOnSubmit(open);
                context.RevitUsers.InsertOnSubmit(outsider);
            });

            using (var repository = new ProjectDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")))
            {
                // The results are sorted before comparing because the query's order is not part of
                // what is tested.
                Assert.Equal(new[] { "Grouped", "Open", "Secure" }, repository.GetAllProjects(admin.Id).Select(p => p.Name).OrderBy(n => n));
                // The coordinator gets only the non-secure project and no secure one, since it has
                // no assignment.
                Assert.Equal(new[] { "Open" }, repository.GetAllProjects(coordinator.Id).Select(p => p.Name));
                // The member gets both secure projects, by direct and by group assignment, but not
                // Open, so a non-secure project alone grants nothing to a plain user.
                Assert.Equal(new[] { "Grouped", "Secure" }, repository.GetAllProjects(member.Id).Select(p => p.Name).OrderBy(n => n));
                Assert.Empty(repository.GetAllProjects(outsider.Id));
                // The result is materialised with ToList and then sorted in memory before it is
                // compared.
                Assert.Equal(new[] { "Grouped", "Secure" }, repository.GetAllProjectsReporting(member.Id, false).Select(p => p.Name).ToList().OrderBy(n => n));

                Assert.True(repository.CheckProjectAccess(member, grouped));
                Assert.False(repository.CheckProjectAccess(coordinator, secure));
                // GetProject with a user id returns null when that user has no access, even to the
                // non-secure project.
                Assert.Null(repository.GetProject(outsider.Id, open.Id));
                Assert.Equal("Open", repository.GetProject(coordinator.Id, open.Id).Name);
            }
        }

        // Applying a model's tags again leaves them as they are; a new classification replaces the
        // old one and leaves the other tags alone.
        [Fact]
        public void ApplyingModelTagsKeepsOneClassification()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("Tower");
            // Two categories: a tag in Classification replaces the model's previous
            // classification, while the Status tag is expected to stay.
            var classification = new ModelTagCategory { Name = "Classification" };
            var status = new ModelTagCategory { Name = "Status" };
            ModelTag active = new ModelTag { ModelTagCategory = status, InternalName = "ACTIVE", Value = "Active" };
            ModelTag concept = new ModelTag { ModelTagCategory = classification, InternalName = "CONCEPT", Value = "Concept" };
            ModelTag design = new ModelTag { ModelTagCategory = classification, InternalName = "DESIGN", Value = "Design" };
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
                context.ModelTags.InsertOnSubmit(active);
                context.ModelTags.InsertOnSubmit(concept);
                context.ModelTags.InsertOnSubmit(design);
                ((IRevitDataContext)context).SubmitChanges();
                context.ModelModelTags.InsertOnSubmit(new ModelModelTag { ProjectId = project.Id, ModelId = 1, ModelPath = "Tower.rvt", ModelTagId = concept.Id });
                context.ModelModelTags.InsertOnSubmit(new ModelModelTag { ProjectId = project.Id, ModelId = 1, ModelPath = "Tower.rvt", ModelTagId = active.Id });
            });
            // Each call reads through a new context and returns the model's tag values sorted, so
            // two calls can be compared with fixed arrays.
            Func<string[]> modelTags = () =>
            {
                using (var context = new RevitDataContext(connectionString))
                {
                    return context.ModelModelTags.Where(t => t.ModelPath == "Tower.rvt").Select(t => t.ModelTag.Value).ToList().OrderBy(v => v).ToArray();
                }
            };

            // The two values already applied are passed again in the other order, and the expected
            // result is the same two tags with no duplicates.
            new ModelTagDataRepository(connectionString).Apply(project.Id, 1, "Tower.rvt", new[] { "Concept", "Active" });
            Assert.Equal(new[] { "Active", "Concept" }, modelTags());

            // The lower-case value is expected to match the Design tag; Design then replaces
            // Concept, and Active is kept.
            new ModelTagDataRepository(connectionString).Apply(project.Id, 1, "Tower.rvt", new[] { "design" });
            Assert.Equal(new[] { "Active", "Design" }, modelTags());
        }

        // A Revit server model's path leads to its project, whatever the case; a model's last
        // export time comes from the project's own database.
        [Fact]
        public void ModelsLeadToTheirProjectAndTheirLastExport()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("Bridge");
            // Six hex digits taken from a new Guid give the project database a different name on
            // each run, so it cannot clash with a database left on the server.
            project.ProjectDatabase = "BridgeData" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Submit(connectionString, context =>
            {
                // The project row goes in through the model's Project reference.
                context.RevitServerModels.InsertOnSubmit(new RevitServerModel { Project = project, Path = "RSN://rs1/Projects/Bridge/Deck.rvt", RevitVersion = "2024", LastModified = DateTime.Now, LastModifiedBy = "ada", ExternalId = Guid.NewGuid().ToString(), DalrafenModelId = Guid.NewGuid() });
            });
            string projectConnectionString = _server.ConnectionString(project.ProjectDatabase);
            // The project database has to be created from a connection to master, because it does
            // not exist yet.
            DatabaseHelper.ExecuteWriteQuery(_server.ConnectionString("master"), "CREATE DATABASE [" + project.ProjectDatabase + "]");
            DatabaseHelper.ExecuteWriteQuery(projectConnectionString, "CREATE TABLE RevitModels (Id int PRIMARY KEY, Name nvarchar(200), LastExport datetime NULL)");
            // Row 1 gets an export time through a parameter and row 2 gets NULL, so both outcomes
            // of the last-export lookup are covered.
            DatabaseHelper.ExecuteWriteQuery(projectConnectionString, "INSERT INTO RevitModels (Id, Name, LastExport) VALUES (1, 'Deck', @LastExport), (2, 'Piers', NULL)",
                new System.Collections.Generic.Dictionary<string, object> { { "@LastExport", new DateTime(2024, 3, 1, 10, 0, 0) } });

            using (var repository = new ProjectDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")))
            {
                // Every segment of the path differs in case from the stored path, and the lookup
                // is still expected to find the project.
                Assert.Equal("Bridge", repository.GetProjectByRevitServerModel("rsn://RS1/projects/bridge/deck.rvt").Name);
                Assert.Null(repository.GetProjectByRevitServerModel("RSN://rs1/Projects/Bridge/Other.rvt"));
                Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), repository.GetProjectModelLastExported(project.ProjectDatabase, 1));
                // A NULL LastExport comes back as null rather than a default date.
                Assert.Null(repository.GetProjectModelLastExported(project.ProjectDatabase, 2));
            }
            // A different repository reads the model's Name from the same RevitModels table by id.
            Assert.Equal("Piers", new RevitServerModelDataRepository(connectionString, _server.ConnectionString("[DatabaseName]")).GetModelName(project.ProjectDatabase, 2));
        }
    }
}
