// Stands in for DevExpress.Web.Mvc's GridViewSettings (not served): what a grid extension is built
// from: name, callback route, size, options, columns, group summaries and the event handlers.
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace DevExpress.Web.Mvc
{
    public class MVCxGridViewColumn : GridViewDataColumn
    {
    }

    public class MVCxGridViewColumnCollection : List<MVCxGridViewColumn>
    {
        public MVCxGridViewColumn Add(Action<MVCxGridViewColumn> method)
        {
            var column = new MVCxGridViewColumn();
            method(column);
            Add(column);
            return column;
        }

        public MVCxGridViewColumn Add(string fieldName, string caption)
        {
            return Add(column =>
            {
                column.FieldName = fieldName;
                column.Caption = caption;
            });
        }
    }

    public class GridViewSettings
    {
        public string Name { get; set; }
        public object CallbackRouteValues { get; set; }
        public Unit Width { get; set; }
        public ASPxGridViewSettings Settings { get; } = new ASPxGridViewSettings();
        public ASPxGridViewPagerSettings SettingsPager { get; } = new ASPxGridViewPagerSettings();
        public ASPxGridViewBehaviorSettings SettingsBehavior { get; } = new ASPxGridViewBehaviorSettings();
        public ASPxGridViewPopupControlSettings SettingsPopup { get; } = new ASPxGridViewPopupControlSettings();
        public ASPxGridViewResizingSettings SettingsResizing { get; } = new ASPxGridViewResizingSettings();
        public MVCxGridViewColumnCollection Columns { get; } = new MVCxGridViewColumnCollection();
        public ASPxSummaryItemCollection GroupSummary { get; } = new ASPxSummaryItemCollection();
        public ASPxGridViewTableRowEventHandler HtmlRowPrepared { get; set; }
        public ASPxGridViewTableDataCellEventHandler HtmlDataCellPrepared { get; set; }
        public ASPxGridViewColumnDisplayTextEventHandler CustomColumnDisplayText { get; set; }
    }
}
