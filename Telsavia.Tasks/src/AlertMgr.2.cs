/*
 * Keeps one alert controller, built from the active alert rows in the database, and a set of
 * measurement bundles that feed it. InitAlerts loads server, task server and model metric alerts
 * and passes them to a new controller through AddAlerts, AddTaskAlerts and AddMetricAlerts, in
 * that order, because the last two do nothing until a controller exists.
 * AddCentralHealthMeasurements groups measurements into bundles wired to whatever controller is
 * present at that moment, and StartMeasurementBundles starts them. Synch and CheckAlerts then run
 * the controller's checks under a shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telsavia.Tasks.Measurements;
using LocalServerMonitor.Config;
using LocalServerMonitor.Measurements;
using Telsavia.Tasks.DataAccess;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Telsavia.Tasks
{
    public class AlertMgr
    {
        #region Fields

        private readonly string _connectionString;
        private AlertController _alertController;
        /// <summary>
        /// Set by the constructor and overwritten by AddAlerts with its watch interval.
        /// </summary>
        private double _alertInterval = 30;
        /// <summary>
        /// Replaced by a new list on each non-null AddCentralHealthMeasurements call, after the old
        /// bundles have been stopped.
        /// </summary>
        private List<MeasurementBundle> _measurementBundles = new List<MeasurementBundle>();
        private Settings _settings;
        #endregion Fields
        #region Constructors
        
        public AlertMgr(string connStr, double alertInterval, Settings settings)
        {
            _connectionString = connStr;
            _alertInterval = alertInterval;
            _settings = settings;
        }

        #endregion Constructors

        #region Methods


        /// <summary>
        /// Runs one check pass. System alerts are checked whenever a controller exists, but the
        /// health, task server and model metric checks run only when the controller reports more
        /// than zero alerts. Nothing runs once process shutdown has begun, and the lock keeps a
        /// pass from overlapping the controller being dropped or replaced.
        /// </summary>
        internal void Synch()
        {
            _log.Debug("Synching Alerts");
            lock (_alertSynchObject)
            {
                if(System.Environment.HasShutdownStarted)
                {
                    _log.Info("Shutdown Detected...");
                    return;
                }
                if (_alertController != null)
                {
                    int sysAlerts = _alertController.CheckTaskServerSystemAlerts();
                    _log.Debug("Added: " + sysAlerts.ToString() + " system alerts.");
                    if (_alertController.NumberOfAlerts > 0)
                    {
                        int count = _alertController.CheckAlerts();
                        _log.Debug("Found: " + count.ToString() + " health alerts.");
                        int tscount = _alertController.CheckTaskServerAlerts();
                        _log.Debug("Found: " + tscount.ToString() + " task server alerts.");
                        int mmalerts = _alertController.CheckModelMetricAlerts();
                        _log.Debug("Found: " + mmalerts.ToString() + " model metric alerts.");
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the controller from active database rows. The old controller is dropped under
        /// the lock first, so a Synch that runs between here and AddAlerts finds no controller and
        /// does nothing.
        /// </summary>
        internal void InitAlerts()
        {
            _log.Info("Initializing Alerts");
            lock (_alertSynchObject)
            {
                if (_alertController != null)
                { 
                    _alertController = null;
                }
            }
            using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connectionString))
            {
                List<HealthAlert> haList = new List<HealthAlert>();
                foreach (ServerMetricAlert hma in dc.ServerMetricAlerts.Where(a => a.Active == true).ToList())
                {
                    haList.Add(new HealthAlert(hma)); 
                }
                // Add Health Alerts
                this.AddAlerts(30 , 30, haList);

                haList.Clear();

                foreach(TaskServerMetricAlert tsma in dc.TaskServerMetricAlerts.Where(a => a.Active == true).ToList())
                {
                    haList.Add(new HealthAlert(tsma));
                }
                
                // Add Task Server Alerts
                this.AddTaskAlerts(haList);

                // Model metric alerts whose change type is FIRMSTANDARD, in any case, are matched
                // to firm guidance by their upper-cased Operation. All other alerts are scheduled
                // without guidance.
                List<ModelMetricAlertSched> mmAlertList = new List<ModelMetricAlertSched>();
                List<ModelMetricAlert> modelMetricAlerts = dc.ModelMetricAlerts.Where(a => a.Active == true).ToList();
                Dictionary<string, FirmMetricGuidance> firmStandards = new Dictionary<string, FirmMetricGuidance>();
                int lowEnd = 0;
                int highEnd = 1000;
                foreach(ModelMetricAlert mma in modelMetricAlerts)
                {
                    if (mma.ChangeType.ToUpper() == "FIRMSTANDARD")
                    {
                        // Guidance rows and the Low End and High End settings, which default to 25
                        // and 1000, are loaded when the first FIRMSTANDARD alert is reached.
                        if (firmStandards.Count == 0)
                        {
                            foreach (FirmMetricGuidance fmg in dc.FirmMetricGuidances)
                            {
                                firmStandards[fmg.Metric.ToUpper()] = fmg;
                            }
                            lowEnd = _settings.GetInt("Low End", 25);
                            highEnd = _settings.GetInt("High End", 1000);
                        }

                        // An alert whose operation has no matching guidance row is left out of the
                        // schedule.
                        if(firmStandards.ContainsKey(mma.Operation.ToUpper()))
                        {
                            _log.Debug("Setting up model metric alert for " + mma.Operation + " based on Firm Standard Guidance.");
                            mmAlertList.Add(new ModelMetricAlertSched(mma, firmStandards[mma.Operation.ToUpper()], lowEnd, highEnd));
                        }

                    }
                    else
                    {
                        mmAlertList.Add(new ModelMetricAlertSched(mma));
                    }
                }

                // Add Model Metric Alerts
                this.AddMetricAlerts(mmAlertList);
            }
        }
        /// <summary>
        /// Creates a fresh controller for the given alerts on each call, replacing any earlier one.
        /// The watch interval goes to _alertInterval and the notify interval goes to the
        /// controller.
        /// </summary>
        public void AddAlerts(int watchInterval, int notifyInterval, List<HealthAlert> alerts)
        {
            _log.Debug("Initializing Alert Controller");
            lock (_alertSynchObject)
            {
                _alertInterval = watchInterval;
                _alertController = new AlertController(alerts, _connectionString, _settings);

                _alertController.SetNotifyInterval(notifyInterval);
            }
        }
        /// <summary>
        /// Attaches the list only when a controller exists, so this call must follow AddAlerts;
        /// otherwise it has no effect.
        /// </summary>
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
        /// <summary>
        /// A null list leaves the current bundles untouched. Otherwise the old bundles are stopped
        /// and replaced, and a config whose measurement fails to build is logged and skipped. One
        /// bundle is made per distinct interval: intervals 60, 60 and 300 give a 60 bundle holding
        /// two measurements and a 300 bundle holding one. The new bundles are not started here.
        /// </summary>
        public void AddCentralHealthMeasurements(List<MeasurementConfig> configs)
        {
            _log.Debug("Initializing Central Health Measurements");

            if (configs == null)
            {
                return;
            }
            if (_measurementBundles != null && _measurementBundles.Count > 0)
            {
                foreach (MeasurementBundle mb in _measurementBundles)
                {
                    mb.Stop();
                }
            }
            _measurementBundles = new List<MeasurementBundle>();
            List<IMeasurable> centralMeasurements = new List<IMeasurable>();
            List<int> intervals = new List<int>();
            foreach (MeasurementConfig cm in configs)
            {
                try
                {
                    IMeasurable m = LocalServerMonitor.Measurements.MeasurementFactory.Create(cm, System.Environment.MachineName);

                    centralMeasurements.Add(m);
                    if (!intervals.Contains(m.Interval))
                    {
                        intervals.Add(m.Interval);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Error creating Server Performance Measurement: '" + cm.Name + "'", ex);
                }

            }

            foreach (int interval in intervals)
            {
                List<IMeasurable> cmList = centralMeasurements.Where(m => m.Interval == interval).ToList();

                MeasurementBundle cmb = new MeasurementBundle(interval, cmList);
                // Each bundle receives the controller present at this point, which is null if
                // AddAlerts has not yet run.
                cmb.SetController(_alertController);
                _measurementBundles.Add(cmb);
            }

        }

        /// <summary>
        /// Throws ApplicationException when no controller has been added. Otherwise returns the sum
        /// of the health, task server and model metric check counts, so 2 + 0 + 1 gives 3. System
        /// alerts are not checked here.
        /// </summary>
        public int CheckAlerts()
        {
            if (_alertController == null)
            {
                throw new System.ApplicationException("Please Add Alerts first!"
                    );
            }
            lock (_alertSynchObject)
            {
                int count = _alertController.CheckAlerts();
                int tscount = _alertController.CheckTaskServerAlerts();
                int mmalerts = _alertController.CheckModelMetricAlerts();
                return count + tscount + mmalerts;
            }

        }

        internal void StartMeasurementBundles()
        {
            foreach (MeasurementBundle mb in _measurementBundles)
            {
                mb.Start();
            }
        }
        #endregion Methods
        /// <summary>
        /// Serializes Synch, CheckAlerts and the controller replacement done in InitAlerts and
        /// AddAlerts.
        /// </summary>
        private readonly object _alertSynchObject = new object();

        /// <summary>
        /// A single static logger, named after the declaring type and shared by all instances.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }
}
