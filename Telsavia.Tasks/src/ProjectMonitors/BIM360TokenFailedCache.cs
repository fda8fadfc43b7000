/*
 * Keeps a list of OAuth token ids that have failed, so later projects using the same token can be
 * skipped; AddFailed records a token once, and FailedAlready reports membership with an optional
 * debug log.
 */
using System.Collections.Generic;
using System.Reflection;

using Dalrafen.SkyScraperMonitor.Models;
using Dalrafen.SkyScraperApiProxy;

namespace Telsavia.Tasks.ProjectMonitors
{
    class BIM360TokenFailedCache
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds each failed token id at most once, since AddFailed checks before adding.
        /// </summary>
        private List<int> failedAlready = new List<int>();
        
        public bool FailedAlready(int tokenId, bool log = false)
        {
            if (failedAlready.Contains(tokenId))
            {
                if (log)
                {
                    _log.Debug($@"OAuth Token {tokenId} already failed for a different project, skipping...");
                }
                return true;
            }
            return false;
        }

        internal void AddFailed(int tokenIdentifier)
        {

           // Calls FailedAlready without logging, so recording a duplicate stays silent.
           if (FailedAlready(tokenIdentifier)) return;
            failedAlready.Add(tokenIdentifier);
        }
    }
}
