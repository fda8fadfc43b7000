/*
 * Task lifecycle states, fourteen in all; Unknown takes value 0, so an unset TaskStatus reads as
 * Unknown.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum TaskStatus
    {
        Unknown,
        New,
        Claimed,
        InProgress,
        Completed,
        CompletedWithErrors,
        Error,
        Killed,
        Skipped,
        InProcess,
        Processing,
        Errored,
        Failed,
        Cancelled
    }
}
