/*
 * Decides which Revit files are kept by running their paths through an ordered list of include and
 * exclude filters, storing each answer in the file's Include flag; with no filters, every file is
 * kept.
 */
using System.Collections.Generic;
using System.Reflection;
using Telsavia.Tasks.DataAccess;
using log4net;

namespace Telsavia.Tasks {
	internal static class RevitFileUtilities {
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


		internal static void PostProcessFileList(IList<ProjectFileFilter> filters, IList<RevitFile> files) {
			if (files == null || files.Count == 0) {
				return;
			}

			if (filters == null || filters.Count == 0) {
				foreach (RevitFile file in files) {
					file.Include = true;
				}
				return;
			}

			foreach (RevitFile f in files) {
				var flag = TestFileAgainstFilters(filters, f);
				f.Include = flag;
			}
		}

		internal static bool TestFileAgainstFilters(IList<ProjectFileFilter> filters, RevitFile file) {
			if (filters == null || filters.Count == 0) {
				return true;
			}

			// A path passes only when at least one include filter matches and no exclude filter
			// does, so a list of only exclude filters passes nothing. Example: with [include A,
			// exclude B] and both matching, the result goes to true, then to false, and the loop
			// stops.
			bool include = false;
			bool test = false;
			// Backslashes become forward slashes before testing, while the string overload tests
			// the path exactly as given.
			string src = file.RelativePath.Replace('\\', '/');
			foreach (ProjectFileFilter filter in filters) {
				if (!include || !filter.Include) {
					test = filter.Test(src);
				}
				if (test) {
					include = filter.Include;
					if (!filter.Include) {
						break;
					}
				}
			}
			return include;
		}

		internal static bool TestFileAgainstFilters(IList<ProjectFileFilter> filters, string file) {
			if (filters == null || filters.Count == 0) {
				return true;
			}

			bool include = false;
			bool test = false;
			foreach (ProjectFileFilter filter in filters) {
				if (!include || !filter.Include) {
					test = filter.Test(file);
				}
				if (test) {
					include = filter.Include;
					if (!filter.Include) {
						break;
					}
				}
			}
			return include;
		}

	}
}
