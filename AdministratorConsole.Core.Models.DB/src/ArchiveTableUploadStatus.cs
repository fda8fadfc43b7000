/*
 * Outcome codes for an archive table upload: Success, three named missing-input cases, or a
 * catch-all Error.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum ArchiveTableUploadStatus
    {
        Success,
        NoProjectId,
        UserIdColumnMissing,
        UserGroupColumnMissing,
        Error
    }
}
