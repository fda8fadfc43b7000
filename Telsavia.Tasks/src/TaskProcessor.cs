using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks
{
    //
    // All of the stuff we want/need to know about the task processors, i.e., clients/servers for running tasks
    //

    /// <summary>
    /// Just a way to make it easier to carry the info
    /// around in an easily serializable form
    /// </summary>
    public class TaskProcessorProxy
    {
        public string Name { get; set; } // the natural key of registration/check-in

        public IList<TaskPluginProxy> Plugins { get; set; }

        public override string ToString()
        {
            // A null list prints "no plugins", while an empty list prints "has 0 plugins."
            return Name + ": has " + (Plugins != null ? Plugins.Count + " plugins." : "no plugins.");
        }
    }

    public class TaskPluginProxy
    {
        public string TaskType { get; set; } // natural key of self-identification
        public string Version { get; set; } // version
        public string Configuration { get; set; } // some flags

        /// <summary>
        /// Shows the type and version only; Configuration is left out of the text.
        /// </summary>
        public override string ToString()
        {
            return TaskType + ": " + Version;
        }
    }

}
