/*
 * Form state for a create-printables task: output naming, page layout, room filters and the
 * project's room data. The room-grid partial is built from a subset of these values.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class CreatePrintablesTaskViewModel : ProjectControllerViewModel
    {
        /// <summary>
        /// The three room lists start empty so views can enumerate them. PaperSizes and Margins are
        /// not initialised and stay null until assigned.
        /// </summary>
        public CreatePrintablesTaskViewModel()
        {
            ProjectRoomFilters = new List<RoomFilter>();
            ProjectRoomColumns = new List<string>();
            ProjectRooms = new List<RoomData>();
        }

        public string ProjectRoomFiltersString { get; set; }
        public List<RoomFilter> ProjectRoomFilters { get; set; }
        public string Filename { get; set; }
        public string DatasheetCategory { get; set; }
        public string TaskName { get; set; }
        public string PdfName { get; set; }
        public string ItemLabel { get; set; }
        public string ReportHeaderFile { get; set; }
        public string Footer { get; set; }
        public string Orientation { get; set; }
        public string PaperSize { get; set; }
        public string Margin { get; set; }
        public List<string> PaperSizes { get; set; }
        public List<string> Margins { get; set; }
        public List<string> ProjectRoomColumns { get; set; }

        public List<RoomData> ProjectRooms { get; set; }

        /// <summary>
        /// The new view model gets the same list instances for columns and rooms, so changes made
        /// through either model show in both. Only the string form of the filters is passed on, and
        /// the ProjectRoomFilters list is not.
        /// </summary>
        public ProjectRoomsGridModelView GetProjectRoomsGridModelView()
        {
            return new ProjectRoomsGridModelView()
            {
                SelectedProject = CurrentProject,
                DatasheetCategory = DatasheetCategory,
                Filename = Filename,
                ProjectRoomFiltersString = ProjectRoomFiltersString,
                ProjectRoomColumns = ProjectRoomColumns,
                ProjectRooms = ProjectRooms
            };
        }
    }
}
