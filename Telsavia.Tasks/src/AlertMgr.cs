/*
 * Loads active alert definitions from the database into one AlertController that evaluates them,
 * and builds measurement bundles that feed that controller. InitAlerts clears the controller and
 * builds a new one from server metric alerts through AddAlerts. It then attaches task server and
 * model metric alerts to it; both attach calls do nothing while no controller exists, so AddAlerts
 * must run first. Synch and CheckAlerts run the checks under _alertSynchObject, the lock also held
 * while the controller is cleared or replaced. AddCentralHealthMeasurements builds the bundles,
 * which run only after StartMeasurementBundles is called.
 */
using LocalServerMonitor.Config;
using LocalServerMonitor.Measurements;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks
{
	public class AlertMgr
	{

		private readonly string _connectionString;
		/// <summary>
		/// Null until AddAlerts runs; while it is null, Synch skips every check and CheckAlerts
		/// throws.
		/// </summary>
		private AlertController _alertController;

		/// <summary>
		/// Replaced by the constructor argument and again by AddAlerts with its watch interval,
		/// which is 30 when InitAlerts runs.
		/// </summary>
		private double _alertInterval = 30.0;
		private List<Telsavia.Tasks.Measurements.MeasurementBundle> _measurementBundles = new List<Telsavia.Tasks.Measurements.MeasurementBundle>();

		
		private Telsavia.Tasks.DataAccess.Settings _settings;

		private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly object _alertSynchObject = new object();

        public AlertMgr(string connStr, double alertInterval, Telsavia.Tasks.DataAccess.Settings settings)
		{
			_connectionString = connStr;
			_alertInterval = alertInterval;
			_settings = settings;
		}

        internal void Synch()
        {
			_log.Debug("Synching Alerts");
			lock (_alertSynchObject)
			{ 
				if (Environment.HasShutdownStarted)
				{
					_log.Info("Shutdown Detected...");
					return;
				}


				if (_alertController != null)
				{
					// System alerts are checked on every pass, even with no configured alerts; the
					// other three checks run only when the controller reports at least one alert.
					var systemAlertsAdded =_alertController.CheckTaskServerSystemAlerts();
					_log.Debug("Added: " + systemAlertsAdded.ToString() + " system alerts.");

					if (_alertController.NumberOfAlerts > 0)
					{
						var healthChecks = _alertController.CheckAlerts();
						_log.Debug("Found: " + healthChecks.ToString() + " health alerts.");

                        var taskServerChecks = _alertController.CheckTaskServerAlerts();
						_log.Debug("Found: " + taskServerChecks.ToString() + " task server alerts.");


						var modelAlerts = _alertController.CheckModelMetricAlerts();
						_log.Debug("Found: " + modelAlerts.ToString() + " model metric alerts.");
					}
				}
			}
        }

        internal void InitAlerts()
        {
			_log.Debug("Initializing Alerts");
			// The controller is cleared under the lock, so a concurrent Synch sees either the old
			// controller or none until AddAlerts installs the new one.
			lock (_alertSynchObject)
			{
				if (_alertController != null)
				{
					_alertController = null;
				}
			}

			using (var dc = new TaskDataClassesDataContext(_connectionString))
			{
				List<HealthAlert> alerts = new List<HealthAlert>();
				foreach (var a in dc.ServerMetricAlerts.Where(a => a.Active == true).ToList())
				{
					alerts.Add(new HealthAlert(a));
				}
				// Watch and notify intervals are fixed at 30 here.
				AddAlerts(30, 30, alerts);
				alerts = new List<HealthAlert>();

				foreach (var a in dc.TaskServerMetricAlerts.Where(a => a.Active == true).ToList())
				{
					alerts.Add(new HealthAlert(a));
				}
				// The order matters: AddAlerts must create the controller before task server and
				// model metric alerts can be attached to it.
				AddTaskAlerts(alerts);


				var metricAlerts = new List<ModelMetricAlertSched>();

				var modelAlerts = dc.ModelMetricAlerts.Where(a => a.Active == true).ToList(); ;
                var metrics = new Dictionary<string, FirmMetricGuidance>();
				// Fallback size bounds; once any firm standard alert appears they are replaced by
				// the "Low End" and "High End" settings, which default to 25 and 1000.
				var startLowEnd = 0;
                var startHighEnd = 1000;

                foreach (var a in modelAlerts)
				{
					if (a.ChangeType.ToUpper().StartsWith("FIRMSTANDARD"))
					{
						// The guidance table and both settings are read once, on the first firm
						// standard alert, and reused for the rest.
						if (metrics.Count == 0)
						{

							foreach (var m in dc.FirmMetricGuidances)
							{
								// Keys are upper-cased so lookups by Operation ignore case; a
								// later row with the same upper-cased name replaces an earlier
								// one.
								metrics[m.Metric.ToUpper()] = m;
							}

							startLowEnd = _settings.GetInt("Low End", 25);
							startHighEnd = _settings.GetInt("High End", 1000);
						}
						// A firm standard alert whose Operation has no guidance row is left out
						// and not logged.
						if (metrics.ContainsKey(a.Operation.ToUpper()))
						{
							_log.Debug("Setting up model metric alert for " + a.Operation + " based on Firm Standard Guidance.");
							metricAlerts.Add(new ModelMetricAlertSched(a, metrics[a.Operation.ToUpper()], startLowEnd, startHighEnd));
						}
					}
					else
					{
						metricAlerts.Add(new ModelMetricAlertSched(a));
					}
				}

				_log.Debug(string.Format("Initializing {0} Model Metrics Alerts", metricAlerts.Count));
				AddMetricAlerts(metricAlerts);

			}
        }

		public void AddAlerts(int watchInterval, int notifyInterval, List<HealthAlert> alerts )
		{
			_log.Debug("Initializing Alert Controller");
			lock (_alertSynchObject)
			{
				_alertInterval = watchInterval;
				// Each call replaces the controller, dropping any task server and model metric
				// alerts attached to the previous one.
				_alertController = new AlertController(alerts, _connectionString, _settings);
				_alertController.SetNotifyInterval(notifyInterval);
			}
		}

        internal void AddTaskAlerts(IList<HealthAlert> alerts)
        {
            if (_alertController != null)
            {
                _alertController.TaskServerAlerts = alerts;
            }
        }

		internal void AddMetricAlerts(IList<ModelMetricAlertSched> alerts)
		{
			if (_alertController != null)
			{
				_alertController.MetricAlerts = alerts;
			}
		}

		public void AddCentralHealthMeasurements(List<MeasurementConfig> configs)
		{
            _log.Debug("Initializing Central Health Measurements");
            // A null list leaves existing bundles as they are; any other list, even an empty one,
            // stops and replaces them.
            if (configs == null)
			{
				return;
			}

			if (_measurementBundles != null && _measurementBundles.Count > 0)
			{
                foreach (var mb in _measurementBundles)
                {
                    mb.Stop();
                }
            }
            _measurementBundles = new List<Telsavia.Tasks.Measurements.MeasurementBundle>();



            List<IMeasurable> measurements = new List<IMeasurable>();
			List<int> measIntervals = new List<int>();
			// A config that fails to build is logged and skipped, so the remaining configs are
			// still measured.
			foreach (MeasurementConfig config in configs)
			{
				try
				{
					IMeasurable m = MeasurementFactory.Create(config, Environment.MachineName);
					measurements.Add(m);
					if (!measIntervals.Contains(m.Interval))
					{
						measIntervals.Add(m.Interval);
					}
				}
				catch (Exception ex)
				{
					_log.Error("Error creating Server Performance Measurement: '" + config.Name + "'",
							 ex);
				}
			}


			// One bundle is built per distinct interval: intervals 60, 60 and 300 give two
			// bundles, one holding two measurements and one holding one.
			foreach (int interval in measIntervals)
			{
				List<IMeasurable> subSet = measurements.Where<IMeasurable>(
					delegate(IMeasurable m) { return m.Interval == interval; }).ToList();

				Telsavia.Tasks.Measurements.MeasurementBundle mb = new Telsavia.Tasks.Measurements.MeasurementBundle(interval, subSet);
				// Each bundle gets the controller that exists at this call, which is null if no
				// alerts have been added yet.
				mb.SetController(_alertController);
				_measurementBundles.Add(mb);
			}
		}

		public int CheckAlerts()
		{
			// Unlike Synch, this throws rather than skipping when no controller exists.
			if (_alertController == null)
			{
				throw new ApplicationException("Please Add Alerts first!");
			}

			int result = 0;

			lock (_alertSynchObject)
			{
				// Returns the sum of the three check counts; system alerts are not checked here.
				result = _alertController.CheckAlerts();
				result += _alertController.CheckTaskServerAlerts();
				result += _alertController.CheckModelMetricAlerts();
			}
			return result;
		}

		internal void StartMeasurementBundles()
        {
			// Bundles built by AddCentralHealthMeasurements do not start until this is called.
			foreach (var mb in _measurementBundles)
			{
				mb.Start();
			}
		}
	}
}
