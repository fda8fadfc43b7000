/*
 * Drives the space-planning controller's server-setup actions against the shared site fixture and
 * reads each result back through the model of the returned partial or view result. One test builds
 * an FFE catalog with two items, exports it to an xlsx workbook, copies the catalog and imports
 * the workbook into a second catalog, then checks that both hold the same items. The other tests
 * cover room-type and department codes and terminology settings. All classes in the collection
 * share one SpacePlanningSite and its database, so records are picked by a unique name or code
 * rather than by position or count.
 */
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Web.FFERequirementsImport;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Setup;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ServerSetup;
using ClosedXML.Excel;
using Xunit;

namespace SpacePlanning.Web.Tests
{
    /// <summary>Server setup pages: FFE catalogs with items (and their xlsx export/import), type codes, terminology.</summary>
    [Collection("SpacePlanning site")]
    public class ServerSetupTests
    {
        /// <summary>
        /// The one fixture instance for the "SpacePlanning site" collection, kept in the database
        /// across every test that uses it.
        /// </summary>
        private readonly SpacePlanningSite _site;

        /// <summary>
        /// xUnit passes in the collection's fixture; nothing is created per test.
        /// </summary>
        public ServerSetupTests(SpacePlanningSite site) { _site = site; }

        [Fact]
        public void AnFFECatalogGetsItemsThatAreExportedAndImportedIntoACopy()
        {
            // Each Controller() call builds a fresh controller and HttpContext, so every action
            // runs as its own request; only the fixture's session container carries over.
            _site.Controller().FFECatalogsAddNewPartial(new FFECatalog { Name = "Furniture", IsActive = true });
            // The new catalog's ExternalId is only known by reading the list back, here from the
            // partial result's model.
            var catalogs = (System.Collections.Generic.IEnumerable<FFECatalog>)((PartialViewResult)_site.Controller().FFECatalogsPartial()).Model;
            // Single throws if another "Furniture" catalog already exists in the shared database,
            // so no other test may add one.
            var catalog = catalogs.Single(c => c.Name == "Furniture");
            _site.Controller().FFECatalogItemsAddNewPartial(catalog.ExternalId, new FFECatalogItem { Name = "Chair", Category = "Seating", Subcategory = "Task", FFECode = "CH-1", ItemCode = "1001", IsModeled = true });
            _site.Controller().FFECatalogItemsAddNewPartial(catalog.ExternalId, new FFECatalogItem { Name = "Desk", Category = "Tables", Subcategory = "Work", FFECode = "DK-1", ItemCode = "2001" });

            var items = (FFECatalogItemsPartialViewModel)((PartialViewResult)_site.Controller().FFECatalogItemsPartial(catalog.ExternalId)).Model;
            // OrderBy makes the comparison independent of the order the partial returns items in.
            Assert.Equal(new[] { "CH-1", "DK-1" }, items.Items.Select(i => i.FFECode).OrderBy(c => c));
            // The two items have distinct Category values, so exactly two categories are expected.
            Assert.Equal(new[] { "Seating", "Tables" }, items.Categories.Select(c => c.Name).OrderBy(c => c));

            // the export is a real workbook with one row per item
            var file = Path.Combine(_site.NewFolder(), "items.xlsx");
            // The export comes back as a FileStreamResult; its stream is copied to disk so
            // XLWorkbook can open the file by path and the later import can read it.
            using (var stream = ((FileStreamResult)_site.Controller().ExportFFEData(catalog.ExternalId)).FileStream)
            using (var target = File.Create(file)) stream.CopyTo(target);
            using (var book = new XLWorkbook(file))
            {
                Assert.Equal("FFE Items", book.Worksheet(1).Name);
                // Last used row 3 means one leading row followed by the two item rows.
                Assert.Equal(3, book.Worksheet(1).LastRowUsed().RowNumber());
            }

            // and it imports into another catalog
            _site.Controller().CopyFFECatalog(catalog.Id);
            _site.Controller().FFECatalogsAddNewPartial(new FFECatalog { Name = "Imported", IsActive = true });
            var imported = ((System.Collections.Generic.IEnumerable<FFECatalog>)((PartialViewResult)_site.Controller().FFECatalogsPartial()).Model).Single(c => c.Name == "Imported");
            // The import action reads the spreadsheet from this session key, so the test stores
            // the exported file's path there directly instead of going through an upload.
            HttpContext.Current.Session["FFERequirementSpreadsheet"] = new FFERequirementSpreadsheet { FilePath = file };
            // The target catalog is passed in the query string, which Controller treats as the
            // posted values.
            _site.Controller("CatalogId=" + imported.ExternalId).FFERequirementsUpload();

            HttpContext.Current = null;
            var copy = ((System.Collections.Generic.IEnumerable<FFECatalog>)((PartialViewResult)_site.Controller().FFECatalogsPartial()).Model).Single(c => c.Name == "Copy of Furniture");
            // Both the copied catalog and the one filled by the import must hold the original two
            // item names.
            foreach (var id in new[] { copy.ExternalId, imported.ExternalId })
            {
                // Each catalog's items are read back through a new request.
                var copied = (FFECatalogItemsPartialViewModel)((PartialViewResult)_site.Controller().FFECatalogItemsPartial(id)).Model;
                Assert.Equal(new[] { "Chair", "Desk" }, copied.Items.Select(i => i.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void RoomTypeAndDepartmentCodesAreAddedUpdatedAndDeleted()
        {
            _site.Controller().TypeCodesRoomTypeCodesAddNewPartial(new RoomTypeCode { Code = "OFF", Description = "Office" });
            _site.Controller().TypeCodesDepartmentCodesAddNewPartial(new DepartmentCode { Code = "ADM", Description = "Administration" });

            var roomTypeCodes = (System.Collections.Generic.IEnumerable<RoomTypeCode>)((PartialViewResult)_site.Controller().RoomTypeCodesPartial()).Model;
            var office = roomTypeCodes.Single(c => c.Code == "OFF");
            office.Description = "Private office";
            // The entity read back from the list is sent with only its Description changed.
            _site.Controller().TypeCodesRoomTypeCodesUpdatePartial(office);
            var admin = ((System.Collections.Generic.IEnumerable<DepartmentCode>)((PartialViewResult)_site.Controller().DepartmentCodesPartial()).Model).Single(c => c.Code == "ADM");
            // Deletion goes by the internal Id, not by the code.
            _site.Controller().TypeCodesDepartmentCodesDeletePartial(admin.Id);

            // Read again through a new request, so the value comes from what the update stored.
            Assert.Equal("Private office", ((System.Collections.Generic.IEnumerable<RoomTypeCode>)((PartialViewResult)_site.Controller().RoomTypeCodesPartial()).Model).Single(c => c.Code == "OFF").Description);
            Assert.DoesNotContain((System.Collections.Generic.IEnumerable<DepartmentCode>)((PartialViewResult)_site.Controller().DepartmentCodesPartial()).Model, c => c.Code == "ADM");
        }
    

        [Fact]
        public void TerminologyRenamesTheProgramHierarchy()
        {
            // Form keys are the setting names; the view model's Settings dictionary is keyed the
            // same way, as the asserts below read it.
            _site.Controller().UpdateTerminology(new FormCollection { { "FunctionalArea", "Wing" }, { "Department", "Unit" }, { "SubDepartment", "Sub Unit" }, { "Level", "Floor" } });

            var terminology = (TerminologySettingViewModel)((ViewResult)_site.Controller().Terminology()).Model;

            // All four settings belong to this one category.
            Assert.Equal("Space Programming Terminology", terminology.Category);
            Assert.Equal("Wing", terminology.Settings["FunctionalArea"].Value);
            Assert.Equal("Sub Unit", terminology.Settings["SubDepartment"].Value);
        }
    }
}
