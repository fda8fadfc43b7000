/*
 * Filters file paths by extension and by an ordered list of project include/exclude filters,
 * either testing one path or pruning a list in place.
 */
using System.Collections.Generic;
using System.Linq;

using Telsavia.Tasks.DataAccess;

using RVTData;

namespace Telsavia.Tasks {
   public class FilterFiles {
      private IList<ProjectFileFilter> _filters;
      private IList<string> _validExtensions;

      public FilterFiles(IList<ProjectFileFilter> f, IList<string> validExt ) {
         _filters = f;

         // A null extension list falls back to .rvt only.
         if ( null != validExt) {
            _validExtensions = Dalrafen.IProjectMonitor.FileExtensionsConverter.GetFilterExtensions(validExt).ToList();
         } else {
            _validExtensions = new List<string> { ".rvt" };
         }
      }

      public FilterFiles() {
         _filters = null;
         _validExtensions = new List<string> { ".rvt" };
      }

      public void PostProcessFileList(IList<string> files) {
         if (null == files) return;
         if (files.Count == 0) return;

         // With no filters the list is left as it is, without the extension check.
         if (null == _filters || _filters.Count == 0) return;

         IList<string> revitList = new List<string>();

         foreach (string file in files) {
            if (!TestFileAgainstFilters(file)) continue;
            revitList.Add(file);
         }

         // Replace the caller's list contents with the filtered entries.
         files.Clear();
         foreach (string file in revitList) {
            files.Add(file);
         }
      }

      public bool TestFileAgainstFilters(string file) {
         // Extensions are matched against the trimmed, lower-cased path.
         if (false == _validExtensions.Any(x => file.Trim().ToLower().EndsWith(x))) {
            return false;
         }

         if (null == _filters || _filters.Count == 0) return true;

         bool include = false;
         bool testResult = false;

         // Filters run in order: once a file is included, later include filters are skipped, and
         // the first matching exclude returns false; e.g. an include that matches everything
         // followed by a matching exclude gives false.
         foreach (ProjectFileFilter filter in _filters) {
            if (include && filter.Include) { continue; }
            testResult = filter.Test(file);
            if (!testResult) { continue; }

            include = filter.Include;

            if (!filter.Include) { break; }
         }

         return include;
      }
   }
}
