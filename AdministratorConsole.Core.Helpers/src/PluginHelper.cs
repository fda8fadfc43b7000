using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// This class allows for dynamic plugin loading.  It does not confirm that plugins will load properly, only that it
    /// will attempt to load a plugin if the interface is implemented.
    /// </summary>
    public static class PluginHelper
    {
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This function finds all the files for implementations of T in the pluginFolder specified.
        /// </summary>
        /// <typeparam name="T">The interface of plugins to load from the plugin folder.</typeparam>
        /// <param name="pluginFolder">(ex. C:\Program Files\Administrator_Console Management Console\Plugins\)</param>
        /// <returns>Returns an array of size T and an empty array if it is not found.</returns>
        public static T[] GetPlugins<T>(string pluginFolder)
        {
            // A missing folder is logged and yields an empty array, never null.
            if (!Directory.Exists(pluginFolder))
            {
                _Log.Warn("The " + typeof(T).Name + " Plugins folder was not found: " + pluginFolder + ". No plugins will be available.");
                return new T[0];
            }

            // Only .dll files directly in the folder are scanned; subfolders are ignored.
            string[] files = Directory.GetFiles(pluginFolder, "*.dll", SearchOption.TopDirectoryOnly);
            List<T> plugins = new List<T>();
            if (files != null && files.Length > 0)
            {
                foreach (string file in files)
                {
                    T[] pluginsFromFile = loadPluginsFromFile<T>(file);
                    // A null result means the file had no matching types or failed to load; such
                    // files are skipped so one bad assembly does not stop the others.
                    if (pluginsFromFile != null)
                        plugins.AddRange(pluginsFromFile);
                }
            }

            return plugins.ToArray();
        }

        /// <summary>
        /// Transforms a file into an array of implementing plugin objects.
        /// </summary>
        /// <typeparam name="T">The interface of plugins to load.</typeparam>
        /// <param name="file">The assembly file to load plugins from.</param>
        /// <returns>Returns the plugins found, or null if none were loaded.</returns>
        private static T[] loadPluginsFromFile<T>(string file)
        {
            _Log.Debug("Loading " + typeof(T).Name + " Plugins From: " + file);
            List<T> plugins = new List<T>();
            try
            {
                // The assembly is loaded from bytes, so the file on disk is not held open, but
                // dependencies are not resolved from the plugin folder by path.
                Assembly pluginAssembly = Assembly.Load(File.ReadAllBytes(file));
                _Log.Debug("  Assembly: " + pluginAssembly.FullName);
                Type[] types = pluginAssembly.GetTypes();
                if (types != null && types.Length > 0)
                {
                    foreach (Type t in types)
                    {
                        // Interfaces and abstract classes are skipped; types without a public
                        // parameterless constructor throw in CreateInstance and
                        // lose every plugin from this file through the general catch.
                        if (typeof(T).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
                        {
                            _Log.Info("    Found " + typeof(T).Name + " Plugin: " + t.FullName + " in " + pluginAssembly.FullName);

                            T pluginObj = (T)Activator.CreateInstance(t);
                            plugins.Add(pluginObj);
                        }

                    }
                }


                // Null rather than an empty array signals no plugins, matching the null check in
                // GetPlugins.
                if (plugins.Count == 0)
                    return null;
                else
                    return plugins.ToArray();
            }
            catch (ReflectionTypeLoadException r)
            {
                _Log.Warn("ReflectionTypeLoad Exception loading " + typeof(T).Name + " plugin assembly: " + file, r);

                // LoaderExceptions holds the per-type failures behind GetTypes and is logged one
                // by one because the outer message alone does not name them.
                if (r.LoaderExceptions != null)
                {
                    foreach (Exception e in r.LoaderExceptions)
                    {
                        _Log.Warn("Loader Exception: ", e);
                    }
                }
            }
            catch (Exception e)
            {
                _Log.Warn("Exception loading plugin assembly: " + file, e);
            }
            return null;
        }
    }
}
