/*
 * Records which items have been seen as deleted, keyed by project and item together, and answers
 * whether a given pair is in that record. Both methods build the same combined key through getKey,
 * so a pair missing either id is never stored and never reported as deleted. Lookups scan a plain
 * list, so each check takes longer as more items are recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace Dalrafen.SkyScraperApiProxy
{
    internal class BIM360AllProjectsDeletedItemsCache
    {
        #region private declarations 
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IList<string> deletedItems = new List<string>();

        #endregion
        #region public methods
        public BIM360AllProjectsDeletedItemsCache()
        {

        }

       
        #endregion



        #region Internal methods 
        internal void AddDeleted(string projId, string itemId)
        {
            var key = getKey(projId, itemId);
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // A repeated pair is ignored, so each key is stored at most once.
            if (!deletedItems.Contains(key))
            {
                deletedItems.Add(key);
            }
        }

        internal bool IsDeleted(string projId, string itemId)
        {
            var key = getKey(projId, itemId);
            return !string.IsNullOrEmpty(key) && (deletedItems.Contains(key));
        }
        #endregion


        #region Private methods
        /// <summary>
        /// Joins the ids with a triple underscore, so ("p1", "i9") gives "p1___i9". A null or empty
        /// id on either side yields "", which both callers treat as no key.
        /// </summary>
        private string getKey(string projId, string itemId)
        {
            if (string.IsNullOrEmpty(projId))
            {
                return "";
            }

            if (string.IsNullOrEmpty(itemId))
            {
                return "";
            }

            return string.Concat(projId, "___", itemId);
        }
        #endregion
    }
    
}
