using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB
{
    public class TaskSchedulePlatformParameter
    {
        public TaskSchedulePlatformParameter() {
            // The list starts out empty, so it is never null unless a caller assigns null.
            this.AutocompleteOptions = new List<string>();
        }

        public IList<string> AutocompleteOptions { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Default { get; set; }
        public string HintTip { get; set; }
        public string Autocomplete { get; set; }
        public string CleanedName {
            get
            {
                return CleanStringForID(Name);
            }
        }

        /// <summary>
        /// Spaces become underscores and the other listed characters are dropped, so "Max (s): 1.5"
        /// becomes "Max_s_15". A null Name throws.
        /// </summary>
        private static string CleanStringForID(string idField)
        {
            return idField
                .Replace(" ", "_")
                .Replace(".", string.Empty)
                .Replace("(", string.Empty)
                .Replace(")", string.Empty)
                .Replace("\\", string.Empty)
                .Replace("/", string.Empty)
                .Replace(":", string.Empty)
                .Replace("?", string.Empty);
        }
    }
}
