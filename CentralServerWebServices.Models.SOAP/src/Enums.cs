using System;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// The status of the current General User
    /// </summary>
    [Serializable]
    public enum WebUserRole
    {
        /// <summary>
        /// The numbers are set explicitly because the values are serialized as integers;
        /// renumbering or reordering changes the meaning of stored or transmitted values.
        /// </summary>
        Administrator = 0,
        ProjectCoordinator = 1,
        ChangeRequestEditor = 2,
        WebEditor = 3
    }

    /// <summary>
    /// The role of the current user in the project
    /// </summary>
    [Serializable]
    public enum ProjectUserRole
    {
        Standard = 0,
        TaskCoordinator = 1,
        Coordinator = 2,
        Viewer = 3
    }

    /// <summary>
    /// The role a file should be uploaded (artifact/backup)
    /// </summary>
    [Serializable]
    public enum FileUploadDestination
    {
        Artifacts = 0,
        Backups = 1
    }

    /// <summary>
    /// The status of the task
    /// </summary>
    [Serializable]
    public enum WebTaskStatus
    {
        /// <summary>
        /// Unknown is 0, so an unassigned or default status field reads as Unknown rather than as a
        /// real state.
        /// </summary>
        Unknown = 0,
        New = 1,
        InProgress = 2,
        Completed = 3,
        Error = 4,
        Killed = 5,
        Skipped = 6,
        Claimed = 7
    }

    /// <summary>
    /// The status of the WebTaskProcessor service
    /// </summary>
    [Serializable]
    public enum WebTaskProcessorStatus
    {
        Active = 0,
        Shutdown = 1,
        Unresponsive = 2
    }

    /// <summary>
    /// The detailed status of a locked file
    /// </summary>
    [Serializable]
    public enum RevitLockStatus
    {
        /// <summary>
        /// Members may be appended with new numbers, but existing numbers must stay fixed so saved
        /// lock states keep their meaning.
        /// </summary>
        Locked2012 = 0,
        Locked2013 = 1,
        Locked = 2,
        Unlocked = 3,
        Error = 4
    }

    /// <summary>
    /// Describes the scope of an AdminConsole task
    /// </summary>
    [Serializable]
    public enum WebTaskScope
    {
        Server = 0,
        Project = 1,
        File = 2
    }

    /// <summary>
    /// Describes the type of error that occurred during the task
    /// </summary>
    public enum TaskErrorType
    {
        Revit = 0,
        System = 1
    }
}
