/*
 * Extends the datasheet base with the state of editing one element's content in place: its ids,
 * pending-change flags, commit message, datasheet details, selection, task schedules and form
 * fields.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class InPlaceEditContentViewModel : DatasheetControllerViewModel
    {
        #region PROPERTIES
        public string UniqueId { get; set; }
        /// <summary>
        /// Replaces each colon with '#', so "a:b" becomes "a#b"; it throws while UniqueId is null.
        /// </summary>
        public string UniqueIdFormatted => UniqueId.Replace(':', '#');
        public bool PendingChanges { get; set; }
        public string CommitMessage { get; set; }
        public string RoomGraphic { get; set; }
        public string DatasheetEditCommentsSetting { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        public string ProjectId { get; set; }
        public string SourceTable { get; set; }
        public int SelectedItemIndex { get; set; }
        public string SelectedItem { get; set; }
        public string DatasheetTitle { get; set; }
        public IDataSheet DataSheet { get; set; }
        public string DatasheetCategory { get; set; }
        public string DatasheetCategoryType { get; set; }
        public string DatasheetFilename { get; set; }
        public string DatasheetType { get; set; }
        public bool PendingDatasheetChanges { get; set; }
        /// <summary>
        /// This has no initializer and neither does TaskSchedules, so both stay null until set;
        /// FormFields below starts empty.
        /// </summary>
        public IList<DatasheetSelection> AvailableSelections { get; set; }
        public IList<TaskSchedule> TaskSchedules { get; set; }
        public string EntityId { get; set; }
        public IList<FormField> FormFields { get; set; } = new List<FormField>();
        #endregion
    }
}
