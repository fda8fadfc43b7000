/*
 * Page model for picking a table for a new report, with a helper that shortens table names for
 * display.
 */
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ProjectQueryController
{
    public class SelectTableViewModel
    {
        public SelectTableViewModel()
        {
            // Empty array rather than null, so a view can enumerate it at once.
            AvailableTables = System.Array.Empty<string>();
        }
        
        public string ReportName { get; set; }
        public string ReportDescription { get; set; }
        public string[] AvailableTables { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// The prefix test is case-insensitive after trimming, so "PQ_Sales" and "pq_Sales" both
        /// become "Sales", while "Sales" comes back unchanged; a null name throws.
        /// </summary>
        public string GetDisplayName(string tableName)
        {
            if (tableName.Trim().ToLower().StartsWith("pq_"))
            {
                return tableName.Substring(3);
            }
            else
            {
                return tableName;
            }
        }
    }
}
