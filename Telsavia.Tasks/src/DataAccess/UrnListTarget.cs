using log4net;
using System;
using System.Runtime.Serialization.Json;

namespace Telsavia.Tasks.DataAccess
{
  class UrnListTarget : IFileBasedTarget
  {
    public string Urns { get; set; }

    public string Definition()
    {
      return "URNS: " + Urns;
    }

    /// <summary>
    /// Any '|'-separated URN whose model ID matches is enough, and a null Urns throws.
    /// </summary>
    public bool Matches(RevitServerModel model)
    {
      // Start off assuming that the file doesn't belong in this target
      bool matches = false;

      // Check to see if if does (ie. is in the Revit Server)
      foreach (string target in Urns.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
      {
        if (model.MatchesModelId(target))
        {
          matches = true;
        }
      }
      // return the results
      if (!matches)
      {
        log.Debug("Checking Model Target " + model.ExternalId + " against Urns '" + Urns + "' did not find a match");
      }
      return matches;
    }

    /// <summary>
    /// 'urn:a:b.c?version=2' splits on ':', '.' and '?' into [urn, a, b, c, version=2]. The last
    /// part starts with 'version', so 'c' is returned, and 'urn:a:b.c' also gives 'c'. Any
    /// exception returns the input unchanged, for example 'version=2' alone, where index -1 is out
    /// of range.
    /// </summary>
    internal static string GetModelId(string fileUrn)
    {
      try
      {
        string[] split = fileUrn.Split(new[] { ':', '.', '?' });
        int length = split.GetLength(0);
        if (split[length - 1].StartsWith("version"))
        {
          return split[length - 2];                    // return: #indexes - 2
        }
        else
        {
          return split[length - 1];                    // return: #indexes - 1
        }
      }
      catch (Exception)
      {
        return fileUrn;
      }
    }

    /// <summary>
    /// Always returns true and leaves Urns unchanged.
    /// </summary>
    public bool ConvertCommonTargets(string connString)
    {
      //Not supported for URN
      return true;
    }

    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }
}
