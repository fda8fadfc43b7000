/*
 * Holds the data for a scatter chart that plots two chosen model metrics across projects. It
 * carries the metric choices, firm guidance for each axis, the summary points, and optional axis
 * bounds. GetPlotPoints keeps one project's summary points that fall inside the bounds.
 * GetContantLine builds a DevExpress constant line that marks a value on an axis.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Drawing;
using DevExpress.XtraCharts;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ModelDiagnosticsController.Partials
{
    public class ScatterGraphViewModel
    {
        public IList<Project> Projects { get; set; }
        public string XSelectedMetric { get; set; }
        public string YSelectedMetric { get; set; }
        public FirmMetricGuidance XFirmMetricGuidance { get; set; }
        public FirmMetricGuidance YFirmMetricGuidance { get; set; }
        public IList<string> XMetricTypes { get; set; }
        public IList<string> YMetricTypes { get; set; }
        public IList<ModelMetricSummaryPoint> ModelMetricSummaryPoints { get; set; }
        public double? XMin { get; set; }
        public double? XMax { get; set; }
        public double? YMin { get; set; }
        public double? YMax { get; set; }

        /// <summary>
        /// Each bound is checked on its own and includes its edge, and a missing bound sets no
        /// limit. For example, with XMin 0 and XMax 10, points at X 0 and X 10 are kept and a point
        /// at X 10.5 is dropped.
        /// </summary>
        public IList<ScatterPlotPoint> GetPlotPoints(int projectId)
        {
            var result = new List<ScatterPlotPoint>();
            // Every summary point must have a Project, since points are filtered by its Id.
            var projectMetrics = ModelMetricSummaryPoints.Where(mms => mms.Project.Id == projectId);
            foreach (var mms in projectMetrics)
            {
                var point = new ScatterPlotPoint();
                point.ModelPath = mms.ModelPath;
                point.X = mms.XValue;
                point.Y = mms.YValue;

                if (XMin.HasValue && point.X < XMin.Value) continue;
                if (XMax.HasValue && point.X > XMax.Value) continue;

                if (YMin.HasValue && point.Y < YMin.Value) continue;
                if (YMax.HasValue && point.Y > YMax.Value) continue;

                result.Add(point);
            }

            return result;
        }

        public ConstantLine GetContantLine(string name, double value, Color color)
        {
            var result = new ConstantLine(name)
            {
                ShowBehind = true,
                Color = color,
                AxisValue = value,
                Visible = true,
                ShowInLegend = false
            };

            // The title is hidden and the line is kept out of the legend and drawn behind the
            // series, so only the bare line shows.
            result.Title.Visible = false;

            return result;
        }
    }
}
