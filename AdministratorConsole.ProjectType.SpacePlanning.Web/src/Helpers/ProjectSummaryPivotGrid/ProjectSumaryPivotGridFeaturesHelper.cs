/*
 * Builds the settings for a DevExpress MVC pivot grid over room data. Room type fills the rows,
 * level fills the columns and TotalArea is the data value. The other standard fields start hidden
 * and can be dragged in from the customization form. Each entry of an optional dictionary adds a
 * hidden unbound data field whose type comes from its DataType string. When the grid renders, the
 * CustomUnboundFieldData handler reads each row's "CustomParameters" dictionary and converts the
 * matching entry's value to that type. Callbacks go to SpacePlanning/ProgramPivotSummaryPartial,
 * and cell clicks call a client-side function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using DevExpress.Data;
using DevExpress.PivotGrid;
using DevExpress.Utils;
using DevExpress.Web;
using DevExpress.Web.ASPxPivotGrid;
using DevExpress.Web.Mvc;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPivotGrid.Customization;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.ProjectSummaryPivotGrid
{
    public class ProjectSumaryPivotGridFeaturesHelper
    {
        public static PivotGridSettings CreateDrillDownPivotGridSettings(Dictionary<string, RoomRequirementPivotSummaryParameterModel> customParameters = null)
        {
            var pivotSettings = new PivotGridSettings
            {
                Name = "pivotProgramSummaryGrid"
            };

            // The engine is assigned again further down as Optimized, and that later assignment is
            // the one in effect.
            pivotSettings.OptionsData.DataProcessingEngine = PivotDataProcessingEngine.LegacyOptimized;
            pivotSettings.OptionsFilter.FilterPanelMode = FilterPanelMode.Filter;
            // Every grid callback (sorting, filtering, dragging fields) posts to this controller
            // action.
            pivotSettings.CallbackRouteValues = new {Controller = "SpacePlanning", Action = "ProgramPivotSummaryPartial"};

            pivotSettings.OptionsCustomization.AllowDrag = true;
            // Together with the hidden fields below, this lets users drag fields between the
            // customization form and the grid areas.
            pivotSettings.OptionsCustomization.AllowDragInCustomizationForm = true;

            pivotSettings.OptionsData.DataProcessingEngine = PivotDataProcessingEngine.Optimized;
            pivotSettings.OptionsCustomization.CustomizationFormStyle = CustomizationFormStyle.Simple;

            pivotSettings.OptionsView.ShowFilterHeaders = false;

            pivotSettings.Width = System.Web.UI.WebControls.Unit.Percentage(100);
            pivotSettings.OptionsView.HorizontalScrollBarMode = ScrollBarMode.Auto;

            // Only RoomType (rows), Level (columns) and TotalArea (data) are visible at first; the
            // other fields are set Visible = false.
            pivotSettings.Fields.Add(field =>
            {
                field.Area = PivotArea.RowArea;
                field.AreaIndex = 0;
                field.FieldName = "RoomType";
                field.Caption = "Room Type";
            });

            pivotSettings.Fields.Add(field =>
            {
                field.Area = PivotArea.DataArea;
                field.FieldName = "Area";
                field.Caption = "Area";
                field.CellFormat.FormatType = FormatType.Numeric;
                // "N0" shows whole numbers with group separators, so 12345.6 is displayed as
                // 12,346 in an en-US culture.
                field.CellFormat.FormatString = "N0";
                field.Visible = false;
            });
            pivotSettings.Fields.Add(field =>
            {
                field.Area = PivotArea.DataArea;
                field.FieldName = "NoRooms";
                field.Caption = "# of Rooms";
                field.Visible = false;
            });
            pivotSettings.Fields.Add(field =>
            {
                field.Area = PivotArea.DataArea;
                field.FieldName = "TotalArea";
                field.Caption = "TotalArea";
                field.CellFormat.FormatType = FormatType.Numeric;
                field.CellFormat.FormatString = "N0";
            });

            pivotSettings.Fields.Add(field =>
            {
                field.Area = PivotArea.ColumnArea;
                field.AreaIndex = 0;
                field.FieldName = "Level";
                field.Caption = "Level";
            });

            pivotSettings.Fields.Add(field =>
            {
                field.Area = PivotArea.RowArea;
                field.AreaIndex = 1;
                field.FieldName = "FunctionalArea";
                field.Caption = "Functional Area";
                field.Visible = false;
            });

            pivotSettings.Fields.Add(field =>
            {
                field.Area = PivotArea.RowArea;
                field.AreaIndex = 2;
                field.FieldName = "Department";
                field.Caption = "Department";
                field.Visible = false;
            });

            // The dictionary key is unused. FieldName and UnboundFieldName both come from the
            // value's Name, and the handler looks up each row's parameters by that FieldName, so
            // values appear only where the row dictionary is keyed by the same Name.
            if (customParameters != null)
            {
                foreach (var param in customParameters)
                {
                    // C# gives each foreach iteration its own param variable, so every lambda
                    // captures its own parameter.
                    pivotSettings.Fields.Add(field =>
                    {
                        field.Area = PivotArea.DataArea;
                        field.AreaIndex = 0;
                        field.FieldName = param.Value.Name;
                        field.UnboundFieldName = param.Value.Name;
                        field.Caption = param.Value.Name;

                        // An unrecognised DataType throws KeyNotFoundException here, while the
                        // settings are being built.
                        SetUnboundType(field, param.Value.DataType);
                        field.Visible = false;
                    });
                }
            }

            pivotSettings.CustomUnboundFieldData += ProgramSummaryPivotGrid_CustomUnboundFieldData;

            pivotSettings.ClientSideEvents.BeginCallback = "beginCallback";
            pivotSettings.Styles.CellStyle.Cursor = "pointer";
            pivotSettings.OptionsView.ShowFilterHeaders = false;
            pivotSettings.ClientSideEvents.CellClick = "onProgramSummaryPivotGridCellClick";

            return pivotSettings;
        }

       
        /// <summary>
        /// Runs once for each unbound field in each row. It casts the row's "CustomParameters"
        /// column to the parameter dictionary and fills e.Value only when that dictionary has an
        /// entry under this field's name. Otherwise the cell stays empty.
        /// </summary>
        private static void ProgramSummaryPivotGrid_CustomUnboundFieldData(object sender, CustomFieldDataEventArgs e)
        {
            Dictionary<string, RoomRequirementPivotSummaryParameterModel> parameters = (Dictionary<string, RoomRequirementPivotSummaryParameterModel>) e.GetListSourceColumnValue(e.ListSourceRowIndex, "CustomParameters");

            if (parameters != null && parameters.Any() && parameters.ContainsKey(e.Field.FieldName))
            {
                RoomRequirementPivotSummaryParameterModel parameter = parameters[e.Field.FieldName];

                SetUnboundFieldValue(e, parameter);
            }
        }

        /// <summary>
        /// The DataType checks use case-sensitive Equals, so "number" matches none of them and
        /// leaves e.Value unset. Only one branch can match. For example, "Number" with value "12.5"
        /// yields 12.5m, converted with the current culture.
        /// </summary>
        private static void SetUnboundFieldValue(CustomFieldDataEventArgs e, RoomRequirementPivotSummaryParameterModel parameter)
        {
            if (parameter.DataType.Equals("Number")) e.Value = Convert.ToDecimal(parameter.Value);

            if (parameter.DataType.Equals("Text")) e.Value = parameter.Value;

            if (parameter.DataType.Equals("Boolean")) e.Value = Convert.ToBoolean(parameter.Value);

            if (parameter.DataType.Equals("Date")) e.Value = Convert.ToDateTime(parameter.Value);

            if (parameter.DataType.Equals("Choice")) e.Value = parameter.Value;
        }

        /// <summary>
        /// The map is rebuilt on every call. Text and Choice both map to String, matching
        /// SetUnboundFieldValue, which passes those values through unconverted.
        /// </summary>
        private static void SetUnboundType(PivotGridFieldBase field, string type)
        {
            var typeDictionary = new Dictionary<string, UnboundColumnType>
            {
                {"Number", UnboundColumnType.Decimal},
                {"Boolean", UnboundColumnType.Boolean},
                {"Date", UnboundColumnType.DateTime},
                {"Text", UnboundColumnType.String},
                {"Choice", UnboundColumnType.String}
            };

            field.UnboundType = typeDictionary[type];
        }
    }
}
