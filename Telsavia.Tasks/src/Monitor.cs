/*
 * Declares the interface for building test tasks from a schedule and the shared constants used
 * across the task monitors.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.Serialization.Json;
using Dalrafen.IProjectMonitor;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.Helpers;

namespace Telsavia.Tasks
{
    interface ITaskTestRunner
    {
        List<Task> CreateTasks(TaskSchedule s, Project project, string server);
    }

    static class MonitorConsts
    {
        public const string PROJECTPREFIX = "Projects";
        public const string REVIT_EXTENSION = ".rvt";
        /// <summary>
        /// The OAuth invalid-token email uses this value for its OAuthType replacement.
        /// </summary>
        public const string BIM360_OAUTH_TOKEN_IDENTIFIER = "BIM360";
        public const string WEB_LOCATION = @"C:\inetpub\wwwroot\CentralAdministrator";
    }
}
