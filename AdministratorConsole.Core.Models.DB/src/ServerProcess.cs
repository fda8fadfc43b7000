/*
 * ServerProcessActionType names the job of a server process and ServerProcessStatus its state.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum ServerProcessActionType
    {
        ProjectArchive,
        ProjectRestore,
        MonitoringRescan,
        IndexProjectValidation
    }
    
    /// <summary>
    /// Created and Started come after Errored, so their values are 4 and 5.
    /// </summary>
    public enum ServerProcessStatus
    {
        New,
        InProgress,
        Completed,
        Errored,
        Created,
        Started
    }
}
