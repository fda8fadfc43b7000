/*
 * Describes the DevExpress grid that lists a Revit file's versions. The same settings serve as the
 * grid definition for its callbacks, built from the project and file path this model holds. Each
 * call creates new settings, with six bound columns and a per-group version count.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using AdministratorConsole.Core.Models.DB;
using DevExpress.Data;
using DevExpress.Web;
using DevExpress.Web.Mvc;
using Unit = System.Web.UI.WebControls.Unit;
using System.Web.Mvc;

namespace AdministratorConsole.Models.RevitFileController.Partials
{
    public class VersionsGridViewModel
    {
        /// <summary>
        /// Starts empty so the grid can bind with no versions.
        /// </summary>
        public VersionsGridViewModel()
        {
            RevitFileVersions = new List<RevitFileVersion>();
        }

        public Project Project { get; set; }
        public string FilePath { get; set; }
        public IList<RevitFileVersion> RevitFileVersions { get; set; }

        //
        // this method generates a new grid created by the View partial
        // You use this control to move, filter and sort information
        //
        public GridViewSettings CreateExportGridViewSettings(HtmlHelper html = null)
        {
            GridViewSettings settings = new GridViewSettings();
            // The grid's name, used by DevExpress to identify this grid instance on the page.
            settings.Name = "gvFileVersions";
            // route links inside the control
            settings.CallbackRouteValues = new { Controller = "RevitFile", Action = "VersionRebinding/" + Project.ExternalId + "/" + FilePath };
            settings.Width = Unit.Percentage(100);

            //
            // general behaviors
            //
            settings.Settings.ShowTitlePanel = false;
            // Grouping is on, so users can drag columns into the group panel, which the group
            // summary below relies on.
            settings.Settings.ShowGroupPanel = true;
            settings.Settings.ShowHeaderFilterButton = true;
            settings.Settings.ShowFooter = false;
            // Twenty rows per page.
            settings.SettingsPager.PageSize = 20;

            // Hides the column customization window, so users can't add or remove columns
            // themselves.
            settings.SettingsBehavior.EnableCustomizationWindow = false;

            // versions
                settings.Columns.Add(column =>
                    {
                        // Each FieldName is looked up on the bound row objects, so it must match a
                        // property name exactly or the column stays empty.
                        column.FieldName = "Version";
                        column.Caption = "Version No.";
                    }
                );
        
            // username
                settings.Columns.Add(column =>
                    {
                        column.FieldName = "Username";
                        column.Caption = "Revised By";
                    }
                );

            // date revised
                settings.Columns.Add(column =>
                    {
                        column.FieldName = "DateCreatedLocal";
                        column.Caption = "Date Revised";
                        // Shows short month, day, four-digit year and a 12-hour time with an AM/PM
                        // marker.
                        column.PropertiesEdit.DisplayFormatString = "MMM dd, yyyy hh:mm tt";
                    }
                );

           
                settings.Columns.Add(column =>
                    {
                        column.FieldName = "ModelSizeFormatted";
                        column.Caption = "File Size";
                    }
                );

                settings.Columns.Add(column =>
                    {
                        column.FieldName = "SupportFilesFormatted";
                        column.Caption = "Support Size";
                    }
                );

                settings.Columns.Add(column =>
                    {
                        column.FieldName = "Comment";
                        column.Caption = "Comment";
                    }
                );
            
            // count versions in each group
            settings.GroupSummary.Add(SummaryItemType.Count, "Version");

            return settings;
        }
    }
}
