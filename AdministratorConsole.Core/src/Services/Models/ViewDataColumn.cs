/*
 * Holds a view column's view name, display name and real name, and derives a layout label from
 * them.
 */
using System.Linq;
namespace AdministratorConsole.Core.Services.Models
{
    public class ViewDataColumn
    {
        public ViewDataColumn(string viewName, string displayName, string realName)
        {
            this.ViewName = viewName;
            this.DisplayName = displayName;
            this.RealName = realName;
        }
        public string ViewName { get; set; }
        public string DisplayName { get; set; }
        public string RealName { get; set; }
        /// <summary>
        /// A dotted display name becomes space-separated, so "Room.Area" gives "Room Area".
        /// Otherwise the view name is prefixed, so "Rooms" with "Area" gives "Rooms Area".
        /// </summary>
        public string LayoutName
        {
            get
            {
                if (this.DisplayName.Contains('.'))
                {
                    return this.DisplayName.Replace(".", " ");
                }
                return this.ViewName + " " + this.DisplayName;
            }
        }
    }
}
