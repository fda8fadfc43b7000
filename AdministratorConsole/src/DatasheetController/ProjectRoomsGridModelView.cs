/*
 * Holds the selected project, naming fields, the filter string and the room columns and rows for
 * the project rooms grid. CreatePrintablesTaskViewModel fills it.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ProjectRoomsGridModelView
    {
        public ProjectRoomsGridModelView()
        {
            ProjectRoomColumns = new List<string>();
            ProjectRooms = new List<RoomData>();
        }
        public Project SelectedProject { get; set; }
        public string DatasheetCategory { get; set; }
        public string Filename { get; set; }
        public string ProjectRoomFiltersString { get; set; }
        public List<string> ProjectRoomColumns { get; set; }

        public List<RoomData> ProjectRooms { get; set; }
    }
}
