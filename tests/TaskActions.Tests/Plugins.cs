using System;
using System.Collections.Generic;
using System.IO;
using TaskActionAPI;

namespace TaskActions.Tests
{
    /// <summary>Loads the built plug-ins once, from their folder, as 009's TaskService does.</summary>
    public class Plugins
    {
        public Plugins()
        {
            // The plug-in projects copy themselves into <repo>/bin/plugins.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "bin", "plugins", "TaskActions.dll")))
                dir = dir.Parent;
            Folder = Path.Combine(dir.FullName, "bin", "plugins");
            if (TaskActionService.GetActionCount() == 0)
                // 009 adds a trailing backslash to the setting's value.
                TaskActionService.LoadActionPlugins(Folder + "\\");
        }

        public string Folder { get; }

        public static TaskActionConfig Config(Dictionary<string, string> parameters)
        {
            return new TaskActionConfig(new List<Setting>()) { Parameters = parameters, CurrentProjectId = "p-1" };
        }

        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "taskactions-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
