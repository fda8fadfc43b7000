/*
 * Collects the outcome of a room type FFE requirements upload: validation errors and warnings, the
 * active catalog, the uploaded spreadsheet, a results message, and counts of FFE entries, room
 * type entries and missing FFE items. The lists start empty and the counts start at zero, so a new
 * instance can be appended to without null checks.
 */
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Web.RoomTypeFFERequirementsImport;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems
{
    public class RoomTypeFFEItemUploadInfo
    {
        public bool IsCleanUpload { get; set; }
        public int MissingFFEItemsCount { get; set; } = 0;
        public IList<RoomTypeFFEItemUploadValidationError> Errors { get; set; } = new List<RoomTypeFFEItemUploadValidationError>();
        public IList<RoomTypeFFEItemUploadValidationWarning> Warnings { get; set; } = new List<RoomTypeFFEItemUploadValidationWarning>();

        public string ActiveFFECatalog { get; set; }
        public int FFEEntriesCount { get; set; } = 0;

        public int RoomTypeEntriesCount { get; set; } = 0;

        public RoomTypeFFERequirementSpreadsheet Spreadsheet { get; set; }
        public string ImportResults { get; set; }
    }
}
