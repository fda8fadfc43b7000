/*
 * Holds a pipe-separated list of path targets and tests models against it, after bracketed names
 * in the list have been swapped for stored common-target values.
 */
using log4net;
using System;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Telsavia.Tasks.DataAccess
{
  class FileListTarget : IFileBasedTarget
  {
    internal string Targets { get; set; }

    public string Definition()
    {
      return "Targets: " + Targets;
    }

    public bool ConvertCommonTargets(string connString)
    {
      BracketedValueReplacer replacer = new BracketedValueReplacer(@"\[(.*?)\]", connString);
      // Overwrites Targets with the expanded text and always returns true; text with no known
      // bracketed name is kept as it was.
      string replaced = replacer.ReplaceMatchesWithDatabaseLookup(Targets);
      if (Targets != replaced) {
        log.Info($"Replaced target string '{Targets}' with '{replaced}'.");
      }
      Targets = replaced;
      return true;
    }

    public bool Matches(RevitServerModel model)
    {
      // Start off assuming that the file doesn't belong in this target
      bool matches = false;

      // Check to see if if does (ie. is in the Revit Server)
      foreach (string target in Targets.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
      {
        // One matching segment is enough; empty segments from doubled pipes, as in "A||B", are
        // dropped.
        if (model.MatchesPath(target))
        {
          matches = true;
        }
      }
      // return the results
      if (!matches)
      {
        log.Debug("Checking Model Target "+ model.Path + " against target '" + Targets + "' did not find a match");
      }
      return matches;
    }

    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }
}
