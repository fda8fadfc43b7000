using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// The MEF container of the project-type plug-ins: Compose catalogs the plug-in folders once at
    /// start-up, GetInstance finds a part by its contract name ("{type}ProjectService", ...).
    /// </summary>
    public static class Bootstrapper
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static CompositionContainer _Container;

        /// <summary>Whether each additional project type (lower-case name) is licensed.</summary>
        public static Dictionary<string, bool> ProjectTypeLicensed { get; } = new Dictionary<string, bool>();

        public static void Compose(IEnumerable<string> pluginFolders)
        {
            var catalog = new AggregateCatalog();
            foreach (var folder in pluginFolders ?? new string[0])
            {
                if (Directory.Exists(folder))
                {
                    var directoryCatalog = new DirectoryCatalog(folder);
                    _Log.Info("Compose(): " + folder + ": " + string.Join(", ", directoryCatalog.Parts.SelectMany(p => p.ExportDefinitions).Select(e => e.ContractName)));
                    catalog.Catalogs.Add(directoryCatalog);
                }
                else
                {
                    _Log.Warn("Compose(): plugin folder not found: " + folder);
                }
            }
            _Container = new CompositionContainer(catalog);
        }

        /// <summary>The part exported under that contract name, or the default when there is none (or none is composed).</summary>
        public static T GetInstance<T>(string contractName)
        {
            if (_Container == null)
            {
                return default(T);
            }
            try
            {
                return _Container.GetExportedValueOrDefault<T>(contractName);
            }
            catch (Exception ex)
            {
                _Log.Error("GetInstance(" + contractName + "): unable to create the part", ex);
                return default(T);
            }
        }
    }
}
