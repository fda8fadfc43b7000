/*
 * Looks up project models in the task database that match a target and the file extensions
 * configured for a task type. Both methods read the highest-Version plugin whose trimmed task type
 * equals the given one, ignoring case. They split its Extensions on commas and filter the
 * project's models by target and by the last three path characters. External models are matched
 * inline against pipe-separated path targets, while server models are handed to FileBasedTargets.
 * Each method returns null when nothing matches and an empty list when an exception is caught.
 */
using Telsavia.Tasks.BIM360;
using Telsavia.Tasks.HostApi;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class FindModelsDataAccess
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _connStr = string.Empty;

        internal FindModelsDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        #region External Model Methods

        public List<ExternalRevitModel> GetExternalModelsMatchingTarget(Project proj, string target, string taskType)
        {
            try
            {
                // Stays empty when no plugin matches the task type, which turns the extension test
                // below off.
                string[] extensions = new string[0];

                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // Get the plugin matching taskType
                    TaskPlugin plugin = context.TaskPlugins
                        .Where(tskPlugin => tskPlugin.TaskType.Trim().ToLower() == taskType.Trim().ToLower())
                        .OrderByDescending(tsk => tsk.Version).FirstOrDefault();

                    if (plugin != null)
                    {
                        log.Debug("Found plugin for task type: " + taskType);

                        // Only a null Extensions falls back to "rvt". The value is upper-cased
                        // before splitting, so "rvt,nwc" becomes {"RVT","NWC"}, matching the
                        // upper-cased path suffixes compared below.
                        extensions = (plugin.Extensions ?? "rvt").ToUpper().Split(',');

                        if (extensions != null && extensions.Length > 0)
                        {
                            log.Debug("Checking Models that match extensions: " + string.Join(",", extensions));
                        }
                    }

                    log.Debug("Checking for external models for project " + proj.Name);

                    // Models associated with the input project.
                    string projNmUp = proj.Name.ToUpper();

                    var allModels = context.ExternalRevitModels
                        .Where(e => e.ProjectId == proj.Id)
                        .ToList();

                    List<ExternalRevitModel> models = new List<ExternalRevitModel>();

                    // The query already limits rows to proj.Id. A row without a loaded Project is
                    // kept only when its path starts with the project name, compared upper-cased.
                    foreach (var em in allModels)
                    {
                        if (em.Project != null)
                        {
                            if (em.ProjectId != proj.Id)
                                continue;
                        }
                        else
                        {
                            if (!em.Path.ToUpper().StartsWith(projNmUp))
                                continue;
                        }

                        // Targets are pipe-separated, so "A|B" tries A and then B. The break stops
                        // at the first target whose path and extension both pass, so each model is
                        // added at most once.
                        foreach (string tgt in target.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (em.MatchesPath(tgt))
                            {
                                // For example, a path ending ".nwc" yields "NWC" and is kept only
                                // if NWC is in the plugin's list.
                                if ((extensions == null || extensions.Length == 0) || extensions.Contains(em.Path.Substring(em.Path.Length - 3).ToUpper()))
                                {
                                    models.Add(em);
                                    break;
                                }
                            }
                        }
                    }

                    // No match returns null, while a caught exception returns an empty list, so
                    // the two outcomes stay distinct.
                    if (models.Count == 0)
                        return null;

                    return models;
                }
            }
            catch (Exception e)
            {
                log.Error(MethodBase.GetCurrentMethod().Name + "(): Unable to find external models", e);

                return new List<ExternalRevitModel>();
            }
        }

        #endregion External Model Methods

        #region BIM360 Methods

        internal List<RevitServerModel> GetModelsMatchingTarget(Project proj, FileBasedTargets target, string taskType)
        {
            try
            {
                string[] extensions = new string[0];

                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // Get the plugin matching taskType
                    TaskPlugin plugin = context.TaskPlugins
                        .Where(tskPlugin => tskPlugin.TaskType.Trim().ToLower() == taskType.Trim().ToLower())
                        .OrderByDescending(tsk => tsk.Version).FirstOrDefault();

                    if (plugin != null)
                    {
                        log.Debug("Found plugin for task type: " + taskType);

                        // Unlike the external-model lookup, an empty Extensions string also falls
                        // back to "rvt" here.
                        extensions = (string.IsNullOrEmpty(plugin.Extensions) ? "rvt" : plugin.Extensions).ToUpper().Split(',');

                        if (extensions != null && extensions.Length > 0)
                        {
                            log.Debug("Checking Models that match extensions: " + string.Join(",", extensions));
                        }
                    }

                    // Models associated with the input project.
                    var models = context.RevitServerModels
                        .Where(x => x.ProjectId == proj.Id)
                        .ToList();

                    // FileBasedTargets uses the urn matcher when present, which ignores
                    // extensions; otherwise it applies the path matcher and this extension list.
                    List<RevitServerModel> outModels = target.Matches(models, extensions);

                    // The path branch of Matches already returns null for no result, but the urn
                    // branch can return an empty list, so both cases are mapped to null here.
                    if (outModels == null || outModels.Count == 0)
                        return null;

                    return outModels;
                }
            }
            catch (Exception e)
            {
                FindModelsDataAccess.log.Error(MethodBase.GetCurrentMethod().Name + "(): Unable to find external models", e);

                return new List<RevitServerModel>();
            }
        }

        #endregion BIM360 Methods
    }
}
