/*
 * Picks the Revit Server models that belong to a task target and expands bracketed common-target
 * names from the database. FileBasedTargets.Matches applies either a URN target or a path target
 * to a model list. For the path target it first calls ConvertCommonTargets, so the target can
 * rewrite its definition, and then it filters by target match and file extension.
 * BracketedValueReplacer does that rewriting for a regex pattern by looking up each match by name
 * in CommonTaskTargets.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telsavia.Tasks.DataAccess
{
  internal class FileBasedTargets
  { 
    string _connString;
    internal FileBasedTargets(IFileBasedTarget fb, string connStr)
    {
      FileBasedTarget = fb;
      UrnTarget = null;
      _connString = connStr;
    }

    internal FileBasedTargets(IFileBasedTarget fb, IFileBasedTarget urn, string connString) : this(fb, connString)
    {
      UrnTarget = urn;
    }

    IFileBasedTarget FileBasedTarget { get; set; }
    IFileBasedTarget UrnTarget { get; set; }

    internal List<RevitServerModel> Matches(List<RevitServerModel> inputModels, string[] extensions)
    {
      List<RevitServerModel> filtered = new List<RevitServerModel>();
      // When a URN target is present it alone decides: extensions and the path target are ignored,
      // and an empty list, not null, is returned when nothing matches.
      if (UrnTarget != null) // This was added in a very hacky way for the URN targets
      {
        List<RevitServerModel> urns = new List<RevitServerModel>();
        foreach (RevitServerModel model in inputModels)
        {
          if (UrnTarget.Matches(model))
          {
            urns.Add(model);
          }
        }
        return urns;
      }

      if (FileBasedTarget != null)
      {
        // This should be the standard way we get to the models
        FileBasedTarget.ConvertCommonTargets(_connString);
        foreach (RevitServerModel model in inputModels)
        {
          if (FileBasedTarget.Matches(model))
          {
            // The extension is the last three characters of the path, upper-cased, so "Tower.rvt"
            // gives "RVT" and extensions must be passed in upper case; a null or empty array
            // accepts every file.
            if ((extensions == null) || (extensions.Length == 0) ||
                extensions.Contains<string>(model.Path.Substring(model.Path.Length - 3).ToUpper()))
            {
              filtered.Add(model);
            }
          }
        }
      }
      // Returns null rather than an empty list when there is no path target or nothing passed both
      // checks.
      if (filtered.Count == 0)
      {
        return null;
      }
      return filtered;
    }
  }

  public class BracketedValueReplacer
  {
    private string _pattern;
    private string _connectionString;

    public BracketedValueReplacer(string pattern, string connectionString)
    {
      _pattern = pattern;
      _connectionString = connectionString;
    }

    public string ReplaceMatchesWithDatabaseLookup(string input)
    {
      // Create a data context with the connection string
      using (var dbContext = new TaskDataClassesDataContext(_connectionString))
      {
        // Use Regex.Replace with a custom MatchEvaluator
        string result = Regex.Replace(input, _pattern, (Match m) =>
        {
          // Group 0 is the whole match, so with the bracket pattern the looked-up name keeps its
          // brackets, e.g. "[Site]"; a name that is not found leaves the text unchanged.
          string commonTarget = m.Groups[0].Value;
          return GetReplacementFromDatabase(dbContext, commonTarget) ?? commonTarget;
        });

        return result;
      }
    }

    // Method to query the database for a replacement value
    private string GetReplacementFromDatabase(TaskDataClassesDataContext dbContext, string commonTarget)
    {
      // Query the database
      var replacement = dbContext.CommonTaskTargets.FirstOrDefault(t => t.Name == commonTarget);

      if (replacement == null)
      {
        log.Warn($"Unable to find common target '{commonTarget}' in the common targets table. Will leave the string as it is.");
        return null;
      }

      return replacement.Value;
    }

    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }
}
