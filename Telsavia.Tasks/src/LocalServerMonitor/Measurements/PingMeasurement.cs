/*
 * Measures network latency by sending one ICMP echo to the server on every GetValue call and
 * scaling the round-trip time in milliseconds. Any status other than Success raises
 * ApplicationException, and errors from Ping.Send itself propagate to the caller.
 */
using LocalServerMonitor.Config;
using log4net;
using System;
using System.Net.NetworkInformation;
using System.Reflection;


namespace LocalServerMonitor.Measurements
{
    class PingMeasurement : IMeasurable
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        string _name;
        string _server;
        float _scale = 1.0f;
        int _interval;

        internal PingMeasurement(string name, int interval, float scale, string server)
        {
            _name = name;
            _server = server;
            // Only 0 falls back to 1.0; negative scales are kept, unlike
            // PerformanceCounterMeasurement, which rejects them.
            if (scale != 0)
            {
                _scale = scale;
            }
            _interval = interval;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string TargetServer
        {
            get
            {
                return _server;
            }

        }
        public int Interval
        {
            get { return _interval; }
        }
        public float GetValue()
        {
            // For example, a 12 ms round trip with a scale of 0.001 returns 0.012.
            return measurePing() * _scale;
        }

        private float measurePing()
        {
            Ping ping = new Ping();
            // Uses Ping's default timeout, and it throws PingException when, for example, the host
            // name cannot be resolved.
            PingReply reply = ping.Send(_server);
			if (reply.Status == IPStatus.Success)
			{
				return Convert.ToSingle(reply.RoundtripTime);
			}
			else
			{
				throw new ApplicationException("Ping Measurement Failed. Status: " + reply.Status.ToString());
			}
        }
    }

}
