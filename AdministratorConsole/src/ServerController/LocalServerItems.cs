using System;

namespace AdministratorConsole.Models.ServerController
{
    /// <summary>
    /// A model the local server holds in its cache: its model GUID, its size in bytes (-1 when
    /// unknown) and when the copy was last brought up to date.
    /// </summary>
    public class CachedModel
    {
        public string Guid { get; set; }
        public long ModelSize { get; set; }
        public DateTime? LastUpdated { get; set; }
    }

    /// <summary>
    /// A lock a user holds on a model of the Revit server.
    /// </summary>
    public class ModelLock
    {
        public string ModelPath { get; set; }
        public string LockedBy { get; set; }
        public DateTime? DateLocked { get; set; }
    }
}
