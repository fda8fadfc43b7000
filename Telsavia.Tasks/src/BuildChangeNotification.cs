/*
 * Carries one file's build change, old and new build strings, together with its basic file info
 * and recent model history entries.
 */
using Dalrafen.ModelStorage;
using System.Collections.Generic;

namespace Telsavia.Tasks
{
    internal class BuildChangeNotification
    {
        internal string Filename { get; set; }
        internal string OldBuild { get; set; }
        internal string NewBuild { get; set; }

        internal BasicFileInfo FileInfo { get; set; }
        internal IList<ModelHistoryInfo> RecentChanges { get; set; }
    }
}
