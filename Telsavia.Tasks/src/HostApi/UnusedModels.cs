/*
 * Cleans the untracked server models table of entries that no longer need tracking. RemoveUnused
 * narrows the table to entries whose file name matches a known server model. It then deletes each
 * one whose path has a bad format or for which the task service returns no project. Each database
 * step opens its own data context from the stored connection string.
 */
using Telsavia.Tasks.Helpers;
using Telsavia.Tasks.TaskService;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Telsavia.Tasks.HostApi
{
    using TaskService = Telsavia.Tasks.TaskService;
    class UnusedModels
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private HostApiSettings _settings;
        private readonly string _connStr = string.Empty;

        internal UnusedModels( string connStr, string server, HostApiSettings settings)
        {
            _connStr = connStr;

            if (settings == null) _log.Error("No Settings passed into the unused models!");

            _settings = settings;
        }

        /// <summary>
        /// Reads the whole table into memory to prove access; any exception from the query is
        /// logged and gives false.
        /// </summary>
        public bool TestAccess()
        {
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    var all = context.UntrackedServerModels.ToList();
                }
                catch (Exception ex)
                {
                    _log.Error("Error accessing untracked server models database table", ex);
                    return false;
                }
            }
            return true;
        }

        internal int RemoveUnused()
        {
            // An empty host name throws before any service call; a failed login header returns 0
            // without touching the table.
            if (string.IsNullOrEmpty(_settings.HostName)) throw new ApplicationException("No server name for Task services in Untracked models cleanup!");

            int removedCount = 0;
            TaskService.DalrafenServiceHeader header = (TaskService.DalrafenServiceHeader)DalrafenServiceHelper.GetDalrafenServiceHeader(_settings.HostName, Dalrafen.ServiceFactory.EndpointTypeEnum.DalrafenTasks);
            if (header == null)
            {
                _log.Warn("Unable to cleanup untracked model because the server login connection failed.");
                return 0;
            }

            TaskService.TaskServiceSoapClient client = Dalrafen.ServiceFactory.GetTasks(_settings.HostName, _settings.UseSSL);
            // Only untracked entries matching a server model by file name are checked. If the
            // lookup fails it returns an empty list, and nothing is removed.
            var models = getAllFoundInDalrafenModelsTable();

            int i = 0;
            foreach (UntrackedServerModel m in models)
            {
                _log.Debug(string.Format("Testing {0}/{1} {2} potential untracked model.", ++i, models.Count, m.FullPath));
                try
                {
                    // A badly formed path is removed without asking the service. A well-formed one
                    // is removed only when the service returns null or empty for its project, and
                    // is kept otherwise.
                    if (!isValidFormat(m.FullPath))
                    {
                        _log.Info("Cleaning up untracked model : " + m.FullPath + " because it is has an invalid format.");
                        remove(m);
                        removedCount++;
                    }
                    else if (string.IsNullOrEmpty(client.GetModelProject(header, m.FullPath)))
                    {
                        _log.Info("Cleaning up untracked model : " + m.FullPath + " because it is now tracked in a Dalrafen project");
                        remove(m);
                        removedCount++;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // An exception for one model is logged as a warning, and the loop moves on to
                    // the next.
                    _log.Warn("RemoveUntracked(): Unable to cleanup untracked model: " + m.FullPath + ". Details: " + ex.Message);
                    continue;
                }
            }
            return removedCount;
        }

        private bool isValidFormat(string fullPath)
        {
            var relativePath = "";
            // A path starting with "BIM" but with neither prefix below keeps an empty relative
            // path and returns false. With a prefix, the rest must contain '/' or '\', so prefix
            // plus "Hub/Model" passes while prefix plus "Model" fails.
            if (fullPath.StartsWith("BIM"))
            {
                if (fullPath.StartsWith("BIM 360://")) relativePath = fullPath.Substring(10, fullPath.Length - 10);
                if (fullPath.StartsWith("BIM360://")) relativePath = fullPath.Substring(9, fullPath.Length - 9);
                if (relativePath.IndexOfAny(new char[] { '/', '\\' }) == -1) return false;
            }
            if (fullPath.ToUpper().StartsWith("CLD:")) // cloud models don't have a filename
            {
                return true;
            }
            if (Path.IsPathRooted(fullPath))
            {
                // For rooted paths, "C:\Models\" fails for lacking a file name and "C:\Models\A"
                // for lacking an extension, while "C:\Models\A.x" passes; relative paths that
                // reach here pass.
                if (Path.GetFileName(fullPath) == "" || Path.GetExtension(fullPath) == "") return false;
            }

            return true;
        }

        /// <summary>
        /// Makes one query per untracked entry and keeps the entry if any server model has the same
        /// file name, compared in upper case.
        /// </summary>
        private IList<UntrackedServerModel> getAllFoundInDalrafenModelsTable()
        {
            try
            {
                IList<UntrackedServerModel> foundInDalrafenModelsTable = new List<UntrackedServerModel>();
                Regex cldMatchPattern = new Regex(@"CLD:\\\\([^\\]+\\)?\{([^}]+)\}([^\\]+)\\\{([^}]+)\}(.+)");
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    foreach (var um in context.UntrackedServerModels)
                    {
                        string fn = Path.GetFileName(um.FullPath).ToUpper();
                        if (um.FullPath.ToUpper().StartsWith("CLD:")) // cloud models don't have a filename
                        {
                            // For a CLD: path the file name is group 5 of the pattern, so
                            // "CLD:\\US\{A1}Site\{B2}Main.x" yields "MAIN.X" rather than the
                            // "{B2}MAIN.X" that GetFileName gives. A path the pattern does not
                            // match keeps the GetFileName result.
                            var match = cldMatchPattern.Match(um.FullPath);
                            if (match.Success)
                            {
                                fn = match.Groups[5].Value.ToUpper();
                            }
                        }
                        List<RevitServerModel> models;
                        int numChars = fn.Length;
                        // The suffix test narrows rows in the database query. The exact file name
                        // test below then drops near matches, so for "MAIN.X" a path ending in
                        // "\XMAIN.X" is fetched but not kept.
                        models = (from m in context.RevitServerModels
                                  where m.Path.ToUpper().Substring(m.Path.Length - numChars, numChars) == fn
                                  select m).ToList();
                        if (models.Count > 0)
                        {
                            foreach (var m in models)
                            {
                                if (Path.GetFileName(m.Path).ToUpper() == fn)
                                {
                                    // The Contains check stops an entry being added twice when
                                    // several server models share its file name.
                                    if (!foundInDalrafenModelsTable.Contains(um)) foundInDalrafenModelsTable.Add(um);
                                }
                            }
                        }
                    }
                }
                return foundInDalrafenModelsTable;
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve untracked server models", ex);
                return new List<UntrackedServerModel>();
            }
        }

        private void remove(UntrackedServerModel m)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // The entry is read again by Id in this new context because the one passed in
                    // was loaded by another, already disposed context. An entry already gone is
                    // skipped.
                    UntrackedServerModel existing = context.UntrackedServerModels
                        .FirstOrDefault(mm => mm.Id == m.Id);

                    if (existing != null)
                    {
                        context.UntrackedServerModels.DeleteOnSubmit(existing);
                        save(context);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve untracked server models", ex);
            }
        }

        /// <summary>
        /// Queues every given entity for deletion and submits them in one SubmitChanges; errors are
        /// logged, not rethrown.
        /// </summary>
        private void remove(IList<UntrackedServerModel> ms)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    foreach(UntrackedServerModel m in ms)
                    {
                        context.UntrackedServerModels.DeleteOnSubmit(m);
                    }
                    
                    save(context);
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve untracked server models", ex);
            }
        }

        /// <summary>
        /// Submits pending changes and logs, then rethrows, any failure, so the calling remove
        /// method logs it a second time.
        /// </summary>
        private void save(TaskDataClassesDataContext context)
        {
            try
            {
                context.SubmitChanges();
            }
            catch (Exception ex)
            {
                _log.Error("Error updating Server Process data.", ex);
                throw;
            }
        }
    }
}
