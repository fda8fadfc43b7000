/*
 * Carries the project, type, chosen categories and database columns for a column-selection step,
 * and turns the category array into either a comma list or a readable title.
 */
using AdministratorConsole.Core.Models.DB;
using System;

namespace AdministratorConsole.Models.DatasheetController
{
    public class AddCategoryContentsColumnSelectViewModel
    {
        #region PROPERTIES
        public string ProjectId { get; set; }
        public string Type { get; set; }
        public string[] AllCategories { get; set; }
        public DatabaseColumn[] AllColumns { get; set; }
        #endregion

        #region METHODS
        /// <summary>
        /// Joins with bare commas and no spaces, so ["Doors","Walls"] gives "Doors,Walls".
        /// </summary>
        public string GetCategories()
        {
            return String.Join(",", AllCategories);
        }

        /// <summary>
        /// Builds an English list: ["Doors","Walls","Floors"] gives "Doors, Walls and Floors", and
        /// two items give "A and B"; an empty array skips the loop and returns an empty string.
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
