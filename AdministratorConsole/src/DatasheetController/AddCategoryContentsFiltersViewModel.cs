/*
 * Carries the same project, type, categories and columns as the column step, plus the selected
 * columns as one string, for a filter step; it formats the categories the same two ways.
 */
using AdministratorConsole.Core.Models.DB;
using System;

namespace AdministratorConsole.Models.DatasheetController
{
    public class AddCategoryContentsFiltersViewModel
    {
        #region PROPERTIES
        public string ProjectId { get; set; }
        public string Type { get; set; }
        public string[] AllCategories { get; set; }
        public DatabaseColumn[] AllColumns { get; set; }
        public string SelectedColumnString { get; set; }
        #endregion

        #region METHODS
        /// <summary>
        /// Joins with bare commas, so ["Doors","Walls"] gives "Doors,Walls".
        /// </summary>
        public string GetCategories()
        {
            return String.Join(",", AllCategories);
        }

        /// <summary>
        /// One category is returned as is; otherwise ["A","B","C"] gives "A, B and C" and ["A","B"]
        /// gives "A and B", and an empty array returns an empty string.
        /// </summary>
        public string GetCategoryTitle()
        {
            if (AllCategories.Length == 1)
            {
                return AllCategories[0];
            }
            else
            {
                string result = String.Empty;
                for (int i = 0; i < AllCategories.Length; i++)
                {
                    // The last item is checked first, so for two items index 0 hits the " and "
                    // branch and index 1 ends the string.
                    if (i == AllCategories.Length - 1)
                    {
                        result = result + AllCategories[i];
                    }
                    else if (i == AllCategories.Length - 2)
                    {
                        result = result + AllCategories[i] + " and ";
                    }
                    else
                    {
                        result = result + AllCategories[i] + ", ";
                    }
                }
                return result;
            }
        }
        #endregion
    }
}
