/*
 * Holds one navigation menu entry: its route target, display text, state flags and nested child
 * entries, so entries form a tree.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.Shared.MenuNavigation
{
    public sealed class ItemMenu
    {
        public string Controller { get; set; }
        public string Action { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string ImageUrl { get; set; }
        public bool IsActive { get; set; }
        public bool IsAdministrator { get; set; }
        public bool IsSecure { get; set; }
        public int Index { get; set; }
        public bool IsProjectReadOnly { get; set; }

        public string ProjectPlugingName { get; set; } = string.Empty;
        internal string BaseClassName { get; set; }
        /// <summary>
        /// Appends "-active" only while active; for example "menu" becomes "menu-active".
        /// </summary>
        public string ClassName => IsActive ? BaseClassName + "-active" : BaseClassName;
        /// <summary>
        /// Starts empty, so a leaf entry has no children rather than null.
        /// </summary>
        public List<ItemMenu> SubItems { get; set; } = new List<ItemMenu>();
    }
}
