/*
 * Turns a MeasurementConfig into an IMeasurable for a server, matching Type case-insensitively
 * against "PerformanceCounter" and "Ping". Every failure, whether an unknown type, a null Type or
 * a constructor exception, is logged and turned into a null return, so callers must check the
 * result for null.
 */
using LocalServerMonitor.Config;
using log4net;
using System;
using System.Reflection;



namespace LocalServerMonitor.Measurements
{
    static class MeasurementFactory
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal static IMeasurable Create(MeasurementConfig config, string server)
        {
            try
            {
                string sUpperType = config.Type.ToUpper();
                switch (sUpperType)
                {
                    case "PERFORMANCECOUNTER":
                        return new PerformanceCounterMeasurement(config.Name, server, config.Category, config.Value, config.InstanceName, config.Scale, config.Interval);
                    case "PING":
                        return new PingMeasurement(config.Name, config.Interval, config.Scale, server);
                    default:
                        throw new ApplicationException("Unrecognized type: " + sUpperType);

                }
            }
            catch (Exception ex)
            {
                // config?. lets a null config be logged here instead of throwing a second time
                // inside the handler.
                _Log.Error("Factory Error creating Measurement from Config: " + config?.ToString(), ex);
                return null;
            }
        }
    }
}
