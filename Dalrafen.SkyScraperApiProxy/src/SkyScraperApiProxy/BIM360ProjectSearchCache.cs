/*
 * Collects the names of deleted items found during a project search and writes a short debug
 * summary of them. Each name is stored once with a flag, and the dictionary allows concurrent
 * adds. LogSearchDetails writes nothing when no names have been added.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;

namespace Dalrafen.SkyScraperApiProxy
{

    internal class BIM360ProjectSearchCache
    {
        #region public methods
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        private readonly ConcurrentDictionary<string, bool> deletedFiles = new ConcurrentDictionary<string, bool>();

        public BIM360ProjectSearchCache()
        {

        }
        #endregion

        #region Internal methods 
        /// <summary>
        /// A repeated name overwrites the earlier flag and does not raise the count.
        /// </summary>
        internal void AddDeleted(string name, bool file)
        {
            this.deletedFiles[name] = file;
        }

        internal void LogSearchDetails(string prefix, string fileType)
        {
            if (!deletedFiles.Any())
            {
                return;
            }

            var sb = new StringBuilder();
            sb.AppendLine(prefix);
            sb.AppendLine("FORGE API SCAN ADDITIONAL RESULTS:");

            if (deletedFiles.Count > 0)
            {
                sb.AppendLine(string.Format(" => DELETED FILE COUNT:  {0}", deletedFiles.Count));
                // Shows at most 10 names. The dictionary's enumeration order decides which names
                // appear.
                sb.AppendLine(" => DELETED FILE SAMPLE: " + string.Join(",", deletedFiles.Keys.Take(10)));
            }




         
            _log.Debug(sb.ToString());
        }
        #endregion
    }
}
