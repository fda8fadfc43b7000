/*
 * Holds the state of a content editing form: datasheet choices, related types, form fields and the
 * fields that failed validation, identifiers and notes, plus a required general request. Two
 * helpers derive the selected item's position and the sorted set of field groups.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ContentEditorFormViewModel
    {
        #region PROPERTIES
        public string DatasheetEditCommentsSetting { get; set; }
        public IList<DatasheetSelection> DatasheetSelections { get; set; }
        public IList<FormType> RelatedTypes { get; set; }
        public IList<FormField> FormFields { get; set; }
        public IList<FormField> InvalidFormFields { get; set; }
        public string ProjectId { get; set; }
        public string SourceTable { get; set; }
        public string UniqueId { get; set; }
        /// <summary>
        /// Replaces each colon with '#', so "x:1" gives "x#1"; it throws while UniqueId is null.
        /// </summary>
        public string UniqueIdFormatted => UniqueId.Replace(':', '#');
        public string RoomGraphic { get; set; }
        public string Category { get; set; }
        public bool TypeNotesRequired { get; set; }
        public string TypeNotes { get; set; }
        /// <summary>
        /// Validation fails when this is null, empty or whitespace, and shows " * Required".
        /// </summary>
        [Required(ErrorMessage = " * Required")]
        public string GeneralRequest { get; set; }
        public string CommitMessage { get; set; }
        #endregion

        #region METHODS
        public ContentEditorFormViewModel()
        {
            DatasheetSelections = new List<DatasheetSelection>();
            RelatedTypes = new List<FormType>();
            FormFields = new List<FormField>();
            InvalidFormFields = new List<FormField>();
        }

        /// <summary>
        /// Scans in order with exact string equality and returns the first matching position, or -1
        /// when no selection matches or the list is empty.
        /// </summary>
        public int GetSelectedItemIndex()
        {
            for (int i = 0; i < DatasheetSelections.Count; i++)
            {
                if (UniqueId == DatasheetSelections[i].Id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Skips null or empty group names, drops case-sensitive duplicates and sorts the rest, so
        /// the groups "B", "A", "B" and "" give ["A","B"].
        /// </summary>
        public IList<string> GetAllGroups()
        {
            return FormFields.Where(ff => !String.IsNullOrEmpty(ff.GroupName))
                             .Select(ff => ff.GroupName).Distinct().OrderBy(groupName => groupName).ToList();
        }
        #endregion
    }
}
