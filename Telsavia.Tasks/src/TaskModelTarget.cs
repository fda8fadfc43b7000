using System;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Allowing a simple way to notify back which model(s) were targeted or impacted by the tasked activity.
    /// </summary>
    public class TaskModelTarget
    {
        public string Name { get; set; }
        public string ExternalId { get; set; }
        /// <summary>
        /// Any of these properties may be left null; nothing here requires a value.
        /// </summary>
        public string Guid { get; set; } // Revit 2022+
        public string ModelType { get; set; }
    }
}
