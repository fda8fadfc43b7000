/*
 * Matches a model when any pipe-separated entry in Targets passes the model's MatchesPath check;
 * empty entries between pipes are skipped.
 */
using System;

namespace Telsavia.Tasks.DataAccess
{
    internal class FileListTarget : IFileBasedTarget
    {
        internal string Targets { get; set; }

        public bool Matches(RevitServerModel model)
        {
            foreach (string opt in Targets.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (model.MatchesPath(opt))
                    return true;
            }

            return false;
        }
    }
}
