/*
 * Carries a ProjectChanges result to event handlers.
 */
using System;

namespace Dalrafen.IProjectMonitor
{
    public class ProjectMonitorEventArgs : EventArgs
    {
        public ProjectChanges projChanges;

        public ProjectMonitorEventArgs(ProjectChanges pc)
        {
            projChanges = pc;
        }
    }
}
