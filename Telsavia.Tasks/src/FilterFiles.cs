using Dalrafen.IProjectMonitor;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks
{
    public class FilterFiles
    {
        private IList<ProjectFileFilter> _filters;

        private IList<string> _validExtensions;

        /// <summary>
        /// A null extension list falls back to ".rvt" only.
        /// </summary>
        public FilterFiles(IList<ProjectFileFilter> f, IList<string> validExt)
        {
            this._filters = f;
            if (validExt != null)
            {
                this._validExtensions = FileExtensionsConverter.GetFilterExtensions(validExt).ToList();
            }
            else
            {
                this._validExtensions = new List<string>() { ".rvt" };
            }
        }

        public FilterFiles()
        {
            this._filters = null;
            this._validExtensions = new List<string>() { ".rvt" };
        }

        /*
         * Given a list of files and project filters, determine actual set of files to download.
         */
        public void PostProcessFileList(IList<string> files)
        {
            var include = new List<string>();
            //inclusion is done in the preprocessor (to avoid file downloads..)
            if (files == null || files.Count == 0)
            {
                return;
            }

            if (_filters == null || _filters.Count == 0)
            {
                return;
            }
            IList<string> newlist = new List<string>();
            foreach (var file in files)
            {
                if (this.TestFileAgainstFilters(file))
                {
                    newlist.Add(file);
                }
            }
            files.Clear();
            foreach (var file in newlist)
            {
                files.Add(file);
            }
        }
        /*tests just the file path (digit) and the file extension. Not for the project file filters (a 'pass filter test' on the project?).*/
        public bool TestFileAgainstFilters(string file)
        {
            //merge extension testing to pre-filter (to avoid file downloads when not necessary...)
            if (!_validExtensions.Any(x => file.Trim().ToLower().EndsWith(x)))
            {
                // Only the path is lower-cased, so an extension entry containing upper-case
                // letters never matches.
                return false;
            }

            if (_filters == null || _filters.Count == 0)
            {
                return true;
            }

            // Filters are applied in order. Once an include filter has matched, later include
            // filters are not retested. A matching exclude filter sets the result to false and
            // stops, so an exclude wins over any earlier include. A file that no filter matches is
            // rejected.
            var include = false;
            bool result = false;
            foreach (var f in _filters)
            {
                if (!include || !f.Include)
                {
                    result = f.Test(file);
                }

                if (result)
                {
                    include = f.Include;
                    if (!f.Include)
                    {
                        //gonna be excluded.. don't update include anymore
                        break;
                    }
                }
            }

            return include;
        }
    }
}
