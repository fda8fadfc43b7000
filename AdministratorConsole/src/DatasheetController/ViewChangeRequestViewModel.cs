/*
 * Shows one model change request along with its logs, all room data and a return target, and works
 * out a room name for display.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ViewChangeRequestViewModel : DatasheetControllerViewModel
    {
        public ViewChangeRequestViewModel()
        {
            Logs = new List<Log>();
            AllRoomData = new List<RoomData>();
        }
        public string ReturnTo { get; set; }
        public ModelChangeRequest ChangeRequest { get; set; }
        public IList<RoomData> AllRoomData { get; set; }

        public IList<Log> Logs { get; set; }

        public Shared.MenuNavigation.MenuNavigationModel MenuNavigationModel { get; set; }
        /// <summary>
        /// The name comes from the "Name" entry of the first room only. When there are no rooms, or
        /// that name is null or empty, the result is "-".
        /// </summary>
        public string GetRoomName()
        {
            if (AllRoomData.Count > 0)
            {
                var name = AllRoomData.First()["Name"];
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
            }
            return "-";
        }
    }
}
