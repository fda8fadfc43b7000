/*
 * Page model for choosing a project query's layout. Its fields mirror the grid layout options held
 * in a ProjectQueryDetails.
 */
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ProjectQueryController
{
    public class SelectLayoutViewModel
    {
        /// <summary>
        /// Copies nine layout values one by one from the details object; a null argument throws on
        /// the first read. Any new layout field needs both a property and a copy line here, or it
        /// stays at its default.
        /// </summary>
        public SelectLayoutViewModel(ProjectQueryDetails projectQueryDetails)
        {
            Filename = projectQueryDetails.Filename;
            WidthPercent = projectQueryDetails.WidthPercent;
            Height = projectQueryDetails.Height;
            AllButtonText = projectQueryDetails.AllButtonText;
            PageSize = projectQueryDetails.PageSize;
            ShowTitlePanel = projectQueryDetails.ShowTitlePanel;
            ShowGroupPanel = projectQueryDetails.ShowGroupPanel;

            ShowFooter = projectQueryDetails.ShowFooter;
            ShowCustomizationWindow = projectQueryDetails.ShowCustomizationWindow;
        }
        
        public string Filename { get; set; }
        public int WidthPercent { get; set; }
        public int Height { get; set; }
        public string AllButtonText { get; set; }
        public int PageSize { get; set; }
        public bool ShowTitlePanel { get; set; }
        public bool ShowGroupPanel { get; set; }

        public bool ShowFooter { get; set; }
        public bool ShowCustomizationWindow { get; set; }

        /// <summary>
        /// Not filled by the constructor, so it stays null until the caller sets it.
        /// </summary>
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
