/*
 * Covers code that runs hand-written SQL instead of context queries: batched inserts of guidance
 * summaries and performance metrics, the metric project and model listings, DatabaseHelper's read,
 * write, table-check and grouping helpers, and model time totals. Each database test creates a
 * database of its own, seeds parent rows through Submit, and then calls the SQL path. Results are
 * checked through new repository instances or a RevitDataContext, so they come from committed
 * rows. The Metric helper builds performance rows in which only the model id, project id, path and
 * user vary. The grouping test works on an in-memory DataTable and needs no database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace AdministratorConsole.Core.DataAccess.Tests
{
    /// <summary>
    /// Uses the same SelvaTiaTest base as the project repository tests for _server, NewProject,
    /// NewUser and Submit.
    /// </summary>
    public class RawSqlTests : SelvaTiaTest
    {
        public RawSqlTests(SelvaTiaServer server) : base(server)
        {
        }

        // The guidance summaries go in by batched parameterised INSERTs (more rows than one batch
        // holds) and are cleared by TRUNCATE.
        [Fact]
        public void FirmMetricGuidanceSummariesAreBulkInsertedAndTruncated()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            // The guidance row is saved first because each summary refers to it by guidance.Id,
            // which is only set once Submit has committed it.
            var guidance = new FirmMetricGuidance { Metric = "Warnings", Type = "Count", SourceApplication = "Revit" };
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
                context.FirmMetricGuidances.InsertOnSubmit(guidance);
            });

            // Each path gets 100 rows because ModelPath cycles through M0, M1 and M2, while size
            // and status alternate on even and odd i. For example, i = 4 gives M1.rvt, a null
            // size, OK and Value 4.
            var summaries = Enumerable.Range(0, 300).Select(i => new FirmMetricGuidanceSummary
            {
                ProjectId = project.Id, FirmMetricGuidanceId = guidance.Id, ModelPath = "M" + (i % 3) + ".rvt", ModelSize = i % 2 == 0 ? (double?)null : 12.5, Status = i % 2 == 0 ? "OK" : "Issue", Value = i
            }).ToList();
            var repository = new FirmMetricGuidanceSummaryDataRepository(connectionString);
            Assert.True(repository.Insert(summaries));

            Assert.Equal(300, repository.Count());
            // Rows with i % 3 == 1 are 1, 4, …, 298, which is 100 of the 300.
            Assert.Equal(100, new FirmMetricGuidanceSummaryDataRepository(connectionString).GetByModel(project.Id, "M1.rvt").Count);
            // The values are 0 to 299, so the project's sum must be 44850, which shows that every
            // row arrived once.
            Assert.Equal(Enumerable.Range(0, 300).Sum(), new FirmMetricGuidanceSummaryDataRepository(connectionString).GetByProject(project.Id).Sum(s => s.Value));

            // Delete is expected to report success, after which a new instance counts zero rows.
            Assert.True(repository.Delete());
            Assert.Equal(0, new FirmMetricGuidanceSummaryDataRepository(connectionString).Count());
        }

        // Performance metrics go in by batched raw INSERTs; a metric of a model that has no model
        // id, project or path is stored with NULLs and does not cost the batch.
        [Fact]
        public void PerformanceMetricsWithoutModelOrProjectAreBulkInserted()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
            });

            var repository = new RevitPerformanceDataRepository(connectionString);
            // Three rows: one complete, one without a model id, and one with no model id, project
            // or path.
            Assert.True(repository.InsertMultiple(new[] { Metric(7, project.Id, "A.rvt"), Metric(null, project.Id, "A.rvt"), Metric(null, null, null) }));

            // Both rows for the project and path are counted, including the one without a model
            // id.
            Assert.Equal(2, new RevitPerformanceDataRepository(connectionString).GetModelMetricCount(project.Id, "A.rvt"));
            using (var context = new RevitDataContext(connectionString))
            {
                Assert.Equal(3, context.RevitPerformances.Count());
                // Only the third metric has both ProjectId and ModelId null.
                Assert.Equal(1, context.RevitPerformances.Count(rp => rp.ProjectId == null && rp.ModelId == null));
            }
        }

        // A repository built on a data context the caller holds runs its raw SQL on the central
        // database as well: the batched INSERT and the list of projects that have metrics.
        [Fact]
        public void PerformanceMetricsGoInThroughAGivenContext()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            var user = NewUser("ada");
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
                context.RevitUsers.InsertOnSubmit(user);
            });

            using (var context = new RevitDataContext(connectionString))
            {
                // The repository is built on the open context instead of a connection string, and
                // the same instance does the insert and then the query.
                var repository = new RevitPerformanceDataRepository(context);
                Assert.True(repository.InsertMultiple(new[] { Metric(7, project.Id, "A.rvt") }));
                // The project was made without secure: true, and it is listed for a user who has
                // no assignment to it.
                Assert.Equal(new[] { project.Id }, repository.GetAllProjects(user.Id));
            }
        }

        // A secure project that has metrics is listed for the user assigned to it, and not for
        // another user.
        [Fact]
        public void PerformanceProjectsOfASecureProjectAreListedForItsUsersOnly()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P", secure: true);
            var ada = NewUser("ada");
            var bob = NewUser("bob");
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
                context.RevitUsers.InsertOnSubmit(ada);
                context.RevitUsers.InsertOnSubmit(bob);
            });
            // A second Submit is needed because the link and the metric use project.Id and the
            // user ids, which are set only after the first one commits.
            Submit(connectionString, context =>
            {
                context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = bob.Id });
                // The metric is recorded under the assigned user's name.
                context.RevitPerformances.InsertOnSubmit(Metric(7, project.Id, "A.rvt", "bob"));
            });

            Assert.Equal(new[] { project.Id }, new RevitPerformanceDataRepository(connectionString).GetAllProjects(bob.Id));
            Assert.Empty(new RevitPerformanceDataRepository(connectionString).GetAllProjects(ada.Id));
        }

        // The models of the given projects are listed, not those of the other projects.
        [Fact]
        public void ServerModelsAreListedForTheGivenProjects()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            var other = NewProject("Q");
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
                context.Projects.InsertOnSubmit(other);
            });
            // Each project gets a metric for a different model path, so a listing that leaks
            // across projects would show B.rvt.
            Assert.True(new RevitPerformanceDataRepository(connectionString).InsertMultiple(new[] { Metric(7, project.Id, "A.rvt"), Metric(8, other.Id, "B.rvt") }));

            Assert.Equal(new[] { "A.rvt" }, new RevitPerformanceDataRepository(connectionString).GetAllServerModels(new List<int> { project.Id }).Select(m => m.Name));
        }

        /// <summary>
        /// Fixed values fill every column except model id, project id, path and user, so the tests
        /// vary only the columns they check.
        /// </summary>
        private static RevitPerformance Metric(int? modelId, int? projectId, string modelPath, string user = "ada")
        {
            return new RevitPerformance
            {
                SourceApplication = "Revit", RevitUsername = user, SourceIP = "10.0.0.1", ModelId = modelId, ModelSize = 2048, Duration = 1.5, RevitVersion = "2024",
                Operation = "Open", FromMachine = "WS1", Accelerator = "", Created = new DateTime(2024, 5, 1, 9, 0, 0), ModelPath = modelPath, ProjectId = projectId, Metric = 3
            };
        }

        // DatabaseHelper reads rows, a single row or none, writes with parameters (null as NULL),
        // and tells whether a table exists.
        [Fact]
        public void DatabaseHelperReadsWritesAndChecksTables()
        {
            string connectionString = _server.NewDatabase();
            // A new database already has a Project table, and the name is checked without any
            // schema prefix.
            Assert.True(DatabaseHelper.CheckTableExists(connectionString, "Project"));
            Assert.False(DatabaseHelper.CheckTableExists(connectionString, "NoSuchTable"));

            // The dictionary mixes keys with and without '@' and binds one null. The test expects
            // both key styles to bind, the null to be stored as NULL, and the two-row insert to
            // report 2 affected rows.
            int written = DatabaseHelper.ExecuteWriteQuery(connectionString, "INSERT INTO SystemSettings (Name, Value, DataType, Description) VALUES (@Name, @Value, 'String', @Description), (@Other, '', 'String', NULL)",
                new Dictionary<string, object> { { "@Name", "Templates Location" }, { "Value", @"D:\Templates" }, { "@Description", null }, { "@Other", "Empty" } });
            Assert.Equal(2, written);

            // The parameter key has no '@', and the Description bound from null comes back as
            // DBNull.Value.
            DataRow row = DatabaseHelper.ExecuteSingleGetQuery(connectionString, "SELECT Value, Description FROM SystemSettings WHERE Name = @Name", true, new Dictionary<string, object> { { "Name", "Templates Location" } });
            Assert.Equal(@"D:\Templates", row["Value"]);
            Assert.Equal(DBNull.Value, row["Description"]);
            // A query with no matching row gives null instead of an empty row.
            Assert.Null(DatabaseHelper.ExecuteSingleGetQuery(connectionString, "SELECT Value FROM SystemSettings WHERE Name = 'Missing'"));
            // The count of 2 relies on SystemSettings being empty in a new database before the
            // insert above.
            Assert.Equal(2, DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM SystemSettings").Rows.Count);
        }

        // Grouping a room contents table counts the rows of each distinct combination of the
        // other columns.
        [Fact]
        public void GroupDataTableByCountsEachCombination()
        {
            var contents = new DataTable();
            contents.Columns.Add("Name");
            contents.Columns.Add("Type");
            contents.Columns.Add("Qty");
            contents.Rows.Add("Chair", "A", "x");
            contents.Rows.Add("Chair", "A", "y");
            contents.Rows.Add("Desk", "B", "z");

            // The table is grouped by Name and Type, and the Qty column is aggregated with Count,
            // so the result keeps the name Qty but holds counts. The two Chair/A rows give 2 and
            // the single Desk/B row gives 1.
            DataTable grouped = DatabaseHelper.GroupDataTableBy(contents, "Name,Type", "Qty", "Qty", "Count");

            Assert.Equal(new[] { "Name", "Type", "Qty" }, grouped.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The grouped rows are expected in this order, with each value concatenated into one
            // string.
            Assert.Equal(new[] { "Chair A 2", "Desk B 1" }, grouped.AsEnumerable().Select(r => r[0] + " " + r[1] + " " + r[2]));
        }

        // Time spent and element changes are summed per model of a project.
        [Fact]
        public void ModelTimeIsSummedPerModel()
        {
            string connectionString = _server.NewDatabase();
            var project = NewProject("P");
            var other = NewProject("Q");
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
                context.Projects.InsertOnSubmit(other);
            });
            // The Q row has the same path as one of P's models, so a summary that did not filter
            // by project would change the A.rvt totals.
            DatabaseHelper.ExecuteWriteQuery(connectionString, "INSERT INTO ModelTime (ProjectId, ModelPath, TimeSpent, ElementsAdded, ElementsModified, ElementsDeleted) VALUES " +
                "(@P, 'A.rvt', 1.5, 2, 3, 4), (@P, 'A.rvt', 2.5, 1, 1, 1), (@P, 'B.rvt', 1, 0, 0, 0), (@Q, 'A.rvt', 9, 9, 9, 9)",
                new Dictionary<string, object> { { "@P", project.Id }, { "@Q", other.Id } });

            var summaries = new ModelTimeDataRepository(connectionString).GetAllSummaries(project.Id).OrderBy(s => s.ModelPath).ToList();

            Assert.Equal(new[] { "A.rvt", "B.rvt" }, summaries.Select(s => s.ModelPath));
            // The two A.rvt rows of P give 1.5 + 2.5 = 4.0.
            Assert.Equal(4.0, summaries[0].TimeSpent);
            // Element counts add up the same way: added 2 + 1 = 3, modified 3 + 1 = 4, deleted 4 +
            // 1 = 5; Q's 9s are left out.
            Assert.Equal(new[] { 3, 4, 5 }, new[] { summaries[0].ElementsAdded, summaries[0].ElementsModified, summaries[0].ElementsDeleted });
        }
    }
}
