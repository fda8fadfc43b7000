using LocalServerMonitor.Measurements;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Timers;
using System.Reflection;

namespace Telsavia.Tasks.Measurements
{
    class MeasurementBundle
    {
        public List<IMeasurable> Measurements;
        // How often in minutes do we trigger the collection of measurements?
        public double Interval {get;set;}

        private Timer _timer = null;
        private AlertController _controller = null;

        public MeasurementBundle(double interval, List<IMeasurable> configs)
        {
            Interval = interval;
            Measurements = configs;
        }

        public void SetController(AlertController ac)
        {
            _controller = ac;
        }

        public void Stop()
        {
            if (_timer != null) _timer.Stop();
        }
        public void Start()
        {
            // Interval is in minutes, so 5 gives 300000 ms. System.Timers.Timer rejects zero or
            // negative intervals and, by default, repeats.
            _timer = new Timer(Interval * 60 * 1000);
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
            // The first round runs at once on the calling thread instead of waiting a full
            // interval.
            performMeasurements();
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so a slow round can overlap the next one.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            performMeasurements();
        }
        /// <summary>
        /// Every exception is logged here so later timer ticks still run.
        /// </summary>
        private void performMeasurements()
        {
            try
            {
                // Capture a snapshot of all measurements taken from the registered Measurements
                ServerHealthPackage shp = new ServerHealthPackage()
                {
                    DateCreated = DateTime.Now
                };
                shp.ServerDiagnostics = new EntitySet<ServerDiagnostic>();

                // Read all the Measurements and stick their values in the package
                foreach (IMeasurable m in Measurements)
                {
                    // One measurement that throws ends the whole round. Nothing is reported for
                    // that tick.
                    var val = m.GetValue();
                    log.Debug("Central Host Measurement: " + m.Name + " value: " + val.ToString());
                    shp.ServerDiagnostics.Add(new ServerDiagnostic() { Name = m.Name, Value = val });
                }

                if (_controller != null)
                {
                    // Let the Controller alert   on Measurement values
                    // This did pass the package DB object instead - but shouldn't - the controller may want to 
                    // do other things than just update the database
                    // also - passing update records back to the ConfigRefresh resulted in contention issues it the refresh wants to update
                    // the database..
                    _controller.AddCentralServerHealth(shp);
                }
                else
                {
                    // Probably an internal server issue - which we can't do much about
                    log.Warn("No alert controller is set - so central server health is not being reported anywhere!");
                }
            }
            catch (Exception ex)
            {
                log.Error("Error measuring/reporting Central Health", ex);
            }
        }
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
