/*
 * Holds a project's Revit performance records, file versions and model events for the metrics
 * graph page, and filters and scales them for charting. GetMetricGraphViewModel packs the selected
 * model, metric type and events into a graph view model, and it calls GetModelMetrics to choose
 * the records. The "file size" type goes to GetSizeModelMetrics, which keeps open or sync records
 * with a positive size. Any other type matches the operation name without regard to case and needs
 * a non-null Metric. Both paths order records by Created, and the axis helpers turn byte sizes
 * into megabytes.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.ModelMetricsController.Partials;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;


using AdministratorConsole.Core.Helpers;

namespace AdministratorConsole.Models.ModelMetricsController
{
    public class GraphsViewModel : ProjectControllerViewModel
    {
        #region Constructors        

        public GraphsViewModel()
        {
            ServerModels = new List<string>();
            MetricTypes = new List<string>();

            StoredMetrics = new List<ProjectMetric>();
            ModelMetrics = new List<RevitPerformance> ( );
            FileVersions = new List<RevitFileVersion> ( );
            ModelEvents = new List<ModelEvent> ( );
        }

        #endregion Constructors

        #region Properties

        public IList<ProjectMetric> StoredMetrics
        {
            get;
            set;
        }

        public string SelectedServerModel
        {
            get;
            set;
        }

        public IList<string> ServerModels
        {
            get;
            set;
        }

        public IList<string> MetricTypes
        {
            get;
            set;
        }

        public string SelectedMetricType
        {
            get;
            set;
        }
        
        public IList<RevitPerformance> ModelMetrics
        {
            get;
            set;
        }

        public List<RevitFileVersion> FileVersions
        {
            get;
            set;
        }

        public List<ModelEvent> ModelEvents
        {
            get;
            internal set;
        }

        #endregion Properties

        #region Methods

        public MetricGraphViewModel GetMetricGraphViewModel()
        {
            return new MetricGraphViewModel
            {
                Project = CurrentProject,
                Metrics = GetModelMetrics( SelectedMetricType ),
                SelectedServerModel = SelectedServerModel,
                SelectedMetricType = SelectedMetricType,
                ShowGraphActions = true,
                ModelEvents = ModelEvents
            };
        }

        public IList<RevitPerformance> GetSizeModelMetrics()
        {
            // Records with a ModelSize of zero or less are dropped, so the size chart only plots
            // measured sizes.
            return ModelMetrics.Where ( pm => ( pm.Operation.ToLower ( ) == "open" || pm.Operation.ToLower ( ) == "sync" ) && pm.ModelSize > 0 ).OrderBy ( pm => pm.Created ).ToList ( );
        }

        /// <summary>
        /// Serve a prendere le metriche in cui Metric non è nullo.
        /// </summary>
        public IList<RevitPerformance> GetModelMetrics(string metricType)
        {
            // "file size" is not an operation name, so it is checked after trimming and
            // lowercasing: " File Size " takes this branch.
            if ( metricType.Trim ( ).ToLower ( ) == "file size" )
            {
                return GetSizeModelMetrics ( );
            }

            // Both sides are lowercased, so a metric type of "Sync" matches an operation stored as
            // "sync".
            return ModelMetrics.Where ( pm => pm.Operation.ToLower ( ) == metricType.ToLower ( ) && pm.Metric != null ).OrderBy(pm => pm.Created).ToList ( );

        }

        public double GetCheckinYAxisHeight()
        {
            // Max throws InvalidOperationException on an empty sequence, so ModelMetrics must hold
            // at least one record.
            return ConvertModelSizeToMB ( ModelMetrics.Max ( pm => pm.ModelSize ) );
        }

        public double GetMaxYAxisHeight()
        {
            // Adds 10 MB of headroom above the largest model: 52,428,800 bytes is 50 MB, which
            // gives 60.
            return ConvertModelSizeToMB( ModelMetrics.Max ( pm => pm.ModelSize ) ) + 10;
        }

        public double GetMinYAxisHeight()
        {
            double minHeight = ConvertModelSizeToMB ( ModelMetrics.Min ( pm => pm.ModelSize ) ) - 10;
            // Clamps the lower bound at zero: a 5 MB minimum gives -5, which becomes 0.
            return minHeight < 0 ? 0 : minHeight;
        }

        public int ConvertToUnixTimestamp(DateTime date)
        {
            // Counts seconds from 1970-01-01 without regard to the date's Kind, and the int cast
            // drops fractional seconds.
            return ( int ) ( date - new DateTime ( 1970, 1, 1 ) ).TotalSeconds;
        }

        public double ConvertModelSizeToMB(long modelSize)
        {
            // Divides by 1024 twice in float before widening to double, so 1,048,576 bytes gives
            // 1.0.
            return modelSize / 1024f / 1024f;
        }

        #endregion Methods
    }
}
