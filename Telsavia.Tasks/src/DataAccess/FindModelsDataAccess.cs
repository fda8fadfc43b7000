/*
 * Finds the models in a project that a task should run on, using the newest plugin registered for
 * the task type to decide which file extensions count. GetExternalModelsMatchingTarget checks
 * external models against a pipe-separated target string itself. GetModelsMatchingTarget loads the
 * project's Revit Server models and passes them to FileBasedTargets for matching. Both return null
 * when nothing matches but an empty list after a logged exception.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;

namespace Telsavia.Tasks.DataAccess
{
  internal class FindModelsDataAccess
  {
    private string _connStr = string.Empty;
    internal FindModelsDataAccess(string connStr)
    {
      _connStr = connStr;
    }

    public List<ExternalRevitModel> GetExternalModelsMatchingTarget(Project proj, string target, string taskType)
    {
      try
      {
        string[] validExtensions = new string[] { };
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          // first look up ServerTaskPluginVersion
          TaskPlugin taskPluginVersion = dc.TaskPlugins
            .Where(tskPlugin => tskPlugin.TaskType.Trim().ToLower() == taskType.Trim().ToLower())
            .ToList()
            .OrderByDescending(tsk => Version.TryParse(tsk.Version, out var v) ? v : new Version(0, 0))
            .FirstOrDefault();

          // The plugin rows are loaded before ordering so their version strings are parsed in
          // memory; an unparsable version ranks as 0.0, so the highest parsed version wins.
          // Without a plugin the extension list stays empty, which later accepts every extension.
          if (taskPluginVersion != null)
          {
            log.Debug("Found plugin for task type: " + taskType);
            // A null Extensions value falls back to RVT; a value such as "rvt,nwc" becomes RVT and
            // NWC, which fits the upper-cased suffix test below.
            validExtensions = (taskPluginVersion.Extensions ?? "RVT").ToUpper().Split(',');
            if (validExtensions != null && validExtensions.Length > 0)
            {
              log.Debug("Checking Models that match extensions: " + string.Join(",", validExtensions));
            }
          }

          log.Debug("Checking for external models for project " + proj.Name);
          // look up and validate the ExternalrevitModels table
          string projName = proj.Name.ToUpper();
          var allModels = dc.ExternalRevitModels.Where(e => e.ProjectId == proj.Id).ToList<ExternalRevitModel>();
          List<ExternalRevitModel> foundModels = new List<ExternalRevitModel>();
          foreach (ExternalRevitModel model in allModels)
          {
            // Models linked to a project must carry this project's id; unlinked ones are kept only
            // when their path starts with the upper-cased project name.
            if (model.Project != null)
            {
              // a model with a project must belong to this project
              if (model.ProjectId != proj.Id)
              {
                continue;
              }
            }
            else if (!model.Path.ToUpper().StartsWith(projName))
            {
              continue;
            }

            foreach (var targetPath in target.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
              if (model.MatchesPath(targetPath))
              {
                if ((validExtensions == null) || (validExtensions.Length == 0) ||
                  validExtensions.Contains<string>(model.Path.Substring(model.Path.Length - 3).ToUpper()))
                {
                  foundModels.Add(model);
                  // Stops at the first matching target, so a model is added once even if several
                  // targets cover it.
                  break;
                }
              }
            }
          }
          // Null here means nothing matched, unlike the empty list returned after an error.
          if (foundModels.Count == 0)
          {
            return null;
          }
          else
          {
            return foundModels;
          }
        }
      }
      catch (Exception ex)
      {
        log.Error("GetExternalModelsMatchingTarget(): Unable to find external models", ex);
        return new List<ExternalRevitModel>();
      }

    }


    internal List<RevitServerModel> GetModelsMatchingTarget(Project proj, FileBasedTargets target, string taskType)
    {
      try
      {
        string[] validExtensions = new string[] { };
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          // first look up ServerTaskPluginVersion
          TaskPlugin taskPluginVersion = dc.TaskPlugins
            .Where(tskPlugin => tskPlugin.TaskType.Trim().ToLower() == taskType.Trim().ToLower())
            .ToList()
            .OrderByDescending(tsk => Version.TryParse(tsk.Version, out var v) ? v : new Version(0, 0))
            .FirstOrDefault();

          if (taskPluginVersion != null)
          {
            log.Debug("Found plugin for task type: " + taskType);
            // Unlike the external lookup, an empty Extensions value also falls back to RVT here.
            validExtensions = (string.IsNullOrEmpty(taskPluginVersion.Extensions) ? "RVT" : taskPluginVersion.Extensions).ToUpper().Split(',');
            if (validExtensions != null && validExtensions.Length > 0)
            {
              log.Debug("Checking Models that match extensions: " + string.Join(",", validExtensions));
            }
          }

          // look up the project's models and match them against the target
          List<RevitServerModel> allModels = dc.RevitServerModels
            .Where(x => x.ProjectId == proj.Id)
            .ToList<RevitServerModel>();
          // Target and extension matching happen inside FileBasedTargets, which may first rewrite
          // its bracketed targets from the database.
          var matchedModels = target.Matches(allModels, validExtensions);

          if (matchedModels == null || matchedModels.Count == 0)
          {
            return null;
          }
          else
          {
            return matchedModels;
          }
        }
      }
      catch (Exception ex)
      {
        log.Error("GetModelsMatchingTarget(): Unable to find external models", ex);
        return new List<RevitServerModel>();
      }
    }

    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }
}
