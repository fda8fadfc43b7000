using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess.Tests;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.DataViewerController;
using Xunit;

namespace AdministratorConsole.Tests
{
    public class DataViewerPagesTests : ConsoleTest
    {
        public DataViewerPagesTests(SelvaTiaServer server) : base(server)
        {
        }

        // The page offers the tags and offices; projects are then picked by tag or by office,
        // inactive ones left out.
        [Fact]
        public void ProjectsArePickedByTagAndByOffice()
        {
            string connectionString = _server.NewDatabase();
            var admin = NewUserWithRole(connectionString, "ada", "Administrator");
            var london = new Office { Name = "London" };
            var leeds = new Office { Name = "Leeds" };
            var sector = new TagCategory { Name = "Sector" };
            // Submitted on its own first, so sector.Id has its database value before the tags copy
            // it.
            Submit(connectionString, context => context.TagCategories.InsertOnSubmit(sector));
            var bridges = new Tag { Value = "Bridges", TagCategoryId = sector.Id };
            var roads = new Tag { Value = "Roads", TagCategoryId = sector.Id };
            var deck = NewProject("Deck");
            var ramp = NewProject("Ramp");
            // Inactive but tagged Bridges below, so the by-tag result shows that inactive projects
            // are dropped.
            var old = NewProject("Old", active: false);
            Submit(connectionString, context =>
            {
                context.Offices.InsertOnSubmit(london);
                context.Offices.InsertOnSubmit(leeds);
                context.Tags.InsertOnSubmit(bridges);
                context.Tags.InsertOnSubmit(roads);
                context.Projects.InsertOnSubmit(deck);
                context.Projects.InsertOnSubmit(ramp);
                context.Projects.InsertOnSubmit(old);
            });
            // A second submit: the project, tag and office ids used here only exist after the
            // first one.
            Submit(connectionString, context =>
            {
                context.ProjectTags.InsertOnSubmit(new ProjectTag { ProjectId = deck.Id, TagId = bridges.Id });
                context.ProjectTags.InsertOnSubmit(new ProjectTag { ProjectId = old.Id, TagId = bridges.Id });
                context.ProjectTags.InsertOnSubmit(new ProjectTag { ProjectId = ramp.Id, TagId = roads.Id });
                // The office is set on the project as loaded by this context, so the change is
                // saved by this submit.
                context.Projects.Single(p => p.Id == deck.Id).OfficeId = london.Id;
                context.Projects.Single(p => p.Id == ramp.Id).OfficeId = leeds.Id;
            });

            var page = (ViewResult)SignedIn<DataViewerController>(admin).Index();
            Assert.Equal("DataViewerView", page.ViewName);
            var model = (DataViewerViewModel)page.Model;
            // Sorted here, so the test does not depend on the order the page gives.
            Assert.Equal(new[] { "Bridges", "Roads" }, model.Tags.Select(t => t.Value).OrderBy(v => v));
            Assert.Equal(new[] { "Leeds", "London" }, model.Offices.Select(o => o.Name).OrderBy(n => n));
            Assert.Equal(admin.Id, model.UserId);

            var byTag = (PartialViewResult)SignedIn<DataViewerController>(admin).GetProjects(new List<int> { bridges.Id }, null, null, admin.Id);
            Assert.Equal("Partials/_ProjectPanelView", byTag.ViewName);
            // Old also carries Bridges, but it is inactive, so only Deck is left.
            Assert.Equal(new[] { "Deck" }, ((DataViewerViewModel)byTag.Model).Projects.Select(p => p.Name));

            var byOffice = (PartialViewResult)SignedIn<DataViewerController>(admin).GetProjects(null, new List<int> { leeds.Id }, null, admin.Id);
            Assert.Equal(new[] { "Ramp" }, ((DataViewerViewModel)byOffice.Model).Projects.Select(p => p.Name));

            // Two tags give the projects of either tag, and the assertion expects Deck before
            // Ramp.
            var byTags = (PartialViewResult)SignedIn<DataViewerController>(admin).GetProjectsByTagIds(new List<int> { bridges.Id, roads.Id }, admin.Id);
            Assert.Equal(new[] { "Deck", "Ramp" }, ((DataViewerViewModel)byTags.Model).Projects.Select(p => p.Name));
        }

        // A project's models are listed by file name, with the date of their last export when
        // they have one.
        [Fact]
        public void ModelExportsAreListedForTheChosenProjects()
        {
            string connectionString = _server.NewDatabase();
            var admin = NewUserWithRole(connectionString, "ada", "Administrator");
            var project = NewProject("Bridge");
            // Only this model id gets an export row. Piers gets a fresh id with none.
            var exported = Guid.NewGuid();
            var exportDate = new DateTime(2024, 5, 1, 9, 30, 0);
            Submit(connectionString, context =>
            {
                context.Projects.InsertOnSubmit(project);
                context.RevitServerModels.InsertOnSubmit(new RevitServerModel { Project = project, Path = @"Projects\Bridge\Deck.rvt", RevitVersion = "2024", LastModified = DateTime.Now, DalrafenModelId = exported });
                context.RevitServerModels.InsertOnSubmit(new RevitServerModel { Project = project, Path = @"Projects\Bridge\Piers.rvt", RevitVersion = "2024", LastModified = DateTime.Now, DalrafenModelId = Guid.NewGuid() });
            });
            // A separate submit, so project.Id is set before it is copied into the export.
            Submit(connectionString, context => context.ModelExports.InsertOnSubmit(new ModelExport { ProjectId = project.Id, DalrafenModelId = exported, ModelIdType = "Dalrafen", LastExportDateTime = exportDate }));

            var grid = (PartialViewResult)SignedIn<DataViewerController>(admin).GetModelExportsByProjects(new List<int> { project.Id });

            Assert.Equal("Partials/_DataViewerGridView", grid.ViewName);
            var models = ((DataViewerViewModel)grid.Model).Models;
            // The names are the file names from Path without the folders: index 0 is Deck and
            // index 1 is Piers.
            Assert.Equal(new[] { "Deck.rvt", "Piers.rvt" }, models.Select(m => m.ModelName));
            Assert.Equal(exportDate, models[0].LastExport);
            // A model without an export row gives null, not a default date.
            Assert.Null(models[1].LastExport);
            Assert.All(models, m => Assert.Equal("Bridge", m.ProjectName));
        }
    }
}
