/*
 * Carries a report's context for a printing view and picks its data source by report type. When
 * ReportType is Report, the SVG table, columns, level SVGs and data table come from ReportDetails;
 * for any other type they come from ReportDataEditorLayoutManager. Each accessor reads only the
 * source matching the type, so the other one may stay unset, but the matching one must be assigned
 * before any Get method is called.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace AdministratorConsole.Models.ReportPrintingController
{
    public class ReportViewModel
    {
        public RevitUser CurrentUser { get; set; }
        public Project CurrentProject { get; set; }

        public string ReportId { get; set; }
        public ReportType ReportType { get; set; }       
        public string LevelId { get; set; }
        public string HighlightBy { get; set; }
        public bool ShowSVG { get; set; }
        public string QueryOptions { get; set; }

        public ReportQuery CategoryReportQuery { get; set; }
        public  ReportDetails ReportDetails { get; set; }
        public ReportDataEditorLayoutManager ReportDataEditorLayoutManager { get; set; }

        /// <summary>
        /// Returns the controller name to load from: "Reporting" for ReportType.Report and
        /// "ReportEditor" for every other type.
        /// </summary>
        public string GetLoadingController()
        {
            if (ReportType == ReportType.Report)
            {
                return "Reporting";
            }
            return "ReportEditor";
        }

        public string GetSVGTable()
        {
            if (ReportType == ReportType.Report)
            {
                return ReportDetails.SVGTable;
            }
            return ReportDataEditorLayoutManager.SVGTable;
        }

        public IList<ReportQueryColumn> GetReportQueryColumns()
        {
            if (ReportType == ReportType.Report)
            {
                return ReportDetails.Columns;
            }
            return ReportDataEditorLayoutManager.Columns;
        }

        /// <summary>
        /// Takes the same branch as GetLevelSVGs, so the selected source's LevelSVGs list must not
        /// be null.
        /// </summary>
        public int GetLevelSVGCount()
        {
            if (ReportType == ReportType.Report)
            {
                return ReportDetails.LevelSVGs.Count;
            }
            return ReportDataEditorLayoutManager.LevelSVGs.Count;
        }

        public IList<Level> GetLevelSVGs()
        {
            if (ReportType == ReportType.Report)
            {
                return ReportDetails.LevelSVGs;
            }
            return ReportDataEditorLayoutManager.LevelSVGs;
        }

        public DataTable GetDataTable()
        {
            if (ReportType == ReportType.Report)
            {
                return ReportDetails.ReportData;
            }
            // The editor source yields its table from a method call rather than a stored property.
            return ReportDataEditorLayoutManager.GetDataTable();
        }
    }
}
