using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Helpers;
using log4net;

namespace AdministratorConsole.Core.Services
{
    /// <summary>A datasheet plug-in: "[plugin:Name:args]" markers run it to get the HTML to insert.</summary>
    public interface IDatasheetPlugin
    {
        string Name { get; }

        string Execute(DatasheetContext context, IDictionary<string, object> arguments);
    }

    /// <summary>The datasheet plug-ins found in the plug-in folder; none are loaded until LoadPlugins.</summary>
    public static class DatasheetPluginService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static IDatasheetPlugin[] _Plugins;

        /// <summary>How many plug-ins are loaded; -1 before LoadPlugins has run.</summary>
        public static int GetPluginCount()
        {
            return _Plugins?.Length ?? -1;
        }

        public static void LoadPlugins(string pluginFolder)
        {
            try
            {
                _Plugins = PluginHelper.GetPlugins<IDatasheetPlugin>(pluginFolder) ?? new IDatasheetPlugin[0];
                _Log.Info("Loaded " + _Plugins.Length + " datasheet plugin(s) from " + pluginFolder);
            }
            catch (Exception ex)
            {
                _Log.Error("LoadPlugins(" + pluginFolder + "): error loading datasheet plugins", ex);
                _Plugins = new IDatasheetPlugin[0];
            }
        }

        public static IDatasheetPlugin GetPluginByName(string name)
        {
            return _Plugins?.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
