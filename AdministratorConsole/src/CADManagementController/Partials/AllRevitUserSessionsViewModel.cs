/*
 * Copies a date range and turns each session record into a list item, one item per record, in
 * input order.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.CADManagementController.Partials
{
    public class AllRevitUserSessionsViewModel
    {
        public AllRevitUserSessionsViewModel(DateTime selectedStartDate, DateTime selectedEndDate, IList<RevitUserSession> revitUserSessions)
        {
            SelectedStartDate = selectedStartDate;
            SelectedEndDate = selectedEndDate;
            RevitUserSessionListItems = new List<RevitUserSessionListItem>();
            // An empty list gives an empty item list with the dates still set; a null list throws
            // here.
            foreach (var revitUserSession in revitUserSessions)
            {
                RevitUserSessionListItems.Add(new RevitUserSessionListItem(revitUserSession));
            }
        }

        public DateTime SelectedStartDate { get; set; }

        public DateTime SelectedEndDate { get; set; }
        
        public List<RevitUserSessionListItem> RevitUserSessionListItems { get; set; }
    }
}
