/*
 * Keeps the current sort column and direction for a warnings grid. It produces the sorted rows and
 * tells each column header which direction a click should request.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.RevitWarningsController.Partials
{
    public class RevitWarningsGridViewModel
    {
        public bool ShowZeroEncountered { get; set; }
        public string SortBy { get; set; }
        public string SortDirection { get; set; }

        public IList<RevitWarning> RevitWarnings { get; set; }

        public RevitWarningsGridViewModel(string sortBy, string sortDirection, bool showZeroEncountered, IList<RevitWarning> revitWarnings)
        {
            SortBy = sortBy;
            SortDirection = sortDirection;
            ShowZeroEncountered = showZeroEncountered;
            RevitWarnings = revitWarnings;
        }

        /// <summary>
        /// A click on the column already sorted flips the direction, and any value other than "ASC"
        /// counts as descending. For example, SortBy "Name" with "asc" and field " name " gives
        /// "DESC", while field "type" gives "ASC".
        /// </summary>
        public string GetClickSortDirection(string field)
        {
            if (SortBy.Trim().ToLower() == field.Trim().ToLower())
            {
                return SortDirection.ToUpper() == "ASC" ? "DESC" : "ASC";
            }

            return "ASC";
        }

        /// <summary>
        /// Matches SortBy case-insensitively but untrimmed, so " type" falls to the default. An
        /// unknown column sorts ascending by Type whatever SortDirection says. Each call returns a
        /// new list.
        /// </summary>
        public IList<RevitWarning> GetRevitWarnings()
        {
            switch (SortBy.ToLower())
            {
                case "type": return SortDirection.ToUpper() == "ASC" ? RevitWarnings.OrderBy(rw => rw.Type).ToList() : RevitWarnings.OrderByDescending(rw => rw.Type).ToList();
                case "name": return SortDirection.ToUpper() == "ASC" ? RevitWarnings.OrderBy(rw => rw.Name).ToList() : RevitWarnings.OrderByDescending(rw => rw.Name).ToList();
                case "revitseverity": return SortDirection.ToUpper() == "ASC" ? RevitWarnings.OrderBy(rw => rw.RevitSeverity).ToList() : RevitWarnings.OrderByDescending(rw => rw.RevitSeverity).ToList();
                case "dalrafenseverity": return SortDirection.ToUpper() == "ASC" ? RevitWarnings.OrderBy(rw => rw.DalrafenSeverity).ToList() : RevitWarnings.OrderByDescending(rw => rw.DalrafenSeverity).ToList();
                case "encountered": return SortDirection.ToUpper() == "ASC" ? RevitWarnings.OrderBy(rw => rw.Encountered).ToList() : RevitWarnings.OrderByDescending(rw => rw.Encountered).ToList();
                default: return RevitWarnings.OrderBy(rw => rw.Type).ToList();
            }
        }
    }
}
