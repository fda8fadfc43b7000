/*
 * Carries one type's project id, type, unique id and change requests to a view, and the request
 * list starts empty.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ActiveTypeChangeRequestsViewModel
    {
        #region PROPERTIES
        public string ProjectId { get; set; }
        public string Type { get; set; }
        public string UniqueId { get; set; }
        /// <summary>
        /// Swaps every colon for '#', so "a:b" becomes "a#b"; reading this while UniqueId is null
        /// throws.
        /// </summary>
        public string URLSafeUniqueId => UniqueId.Replace(':', '#');
        public IList<ModelChangeRequest> ChangeRequests { get; set; }
        #endregion

        #region METHODS
        public ActiveTypeChangeRequestsViewModel()
        {
            ChangeRequests = new List<ModelChangeRequest>();
        }
        #endregion
    }
}
