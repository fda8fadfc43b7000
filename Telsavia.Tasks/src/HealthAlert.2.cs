using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks
{
    /// <summary>
    /// One alert rule: a metric threshold for a set of servers, plus the time the last alert was
    /// sent to each server. Those times are kept in memory only.
    /// </summary>
    public class HealthAlert
    {
        public enum ComparisonTypeEnum
        {
            GreaterThan,
            LessThan
        }

        public string Server { get; set; }
        public string Measurement { get; set; }
        private string _comparison;
        public string Comparison
        {
            get
            {
                return _comparison;
            }
            // Accepts "GT" or "LT" in any case. Any other value throws ArgumentException, and null
            // throws from ToUpper. This setter is the only place ComparisonType changes, so until
            // it runs, ComparisonType is GreaterThan, the enum default.
            set
            {
                _comparison = value;
                switch (_comparison.ToUpper())
                {
                    case "GT":
                        this.ComparisonType = ComparisonTypeEnum.GreaterThan;
                        break;
                    case "LT":
                        this.ComparisonType = ComparisonTypeEnum.LessThan;
                        break;
                    default:
                        throw new ArgumentException("Unrecognized Comparison Type: " + _comparison);
                }
            }
        }
        public ComparisonTypeEnum ComparisonType { get; private set; }
        public float Value { get; set; }
        public string NotifyUsers { get; set; }
        public double NotifyAfterNoReport { get; set; }
        /// <summary>
        /// Entries are separated by ";" or "," and trimmed, e.g. "SRV1; SRV2/CPU0" gives ["SRV1",
        /// "SRV2/CPU0"]. Empty entries are kept, so a trailing ";" adds "". A null Server gives an
        /// empty list.
        /// </summary>
        public List<string> SplitServers
        {
            get
            {
                if (this.Server == null) return new List<string>();
                return this.Server.Split(new char[] { ';', ',' }).Select(s => s.Trim()).ToList<string>();
            }
        }

        /// <summary>
        /// Gets / sets the maximum number of seconds between reports before restarting the service
        /// </summary>
        public double MaximumNoReport { get; set; } //seconds

        Dictionary<string, DateTime> _lastAlertSent = new Dictionary<string, DateTime>();
        public HealthAlert()
        {
            this.MaximumNoReport = -1d;//default - don't alert or restart
        }
        public HealthAlert(ServerMetricAlert a)
        {
            this.Server = a.LocalServer;
            this.Measurement = a.Metric;
            // ChangeType is used as it is, so a null or unrecognized value makes this constructor
            // throw.
            this.Comparison = a.ChangeType;
            this.Value = (float)a.Amount;
            this.NotifyUsers = a.Notify;
            this.NotifyAfterNoReport = a.Missing;
            this.MaximumNoReport = a.MaxMissing;
        }
        public HealthAlert(TaskServerMetricAlert a)
        {
            this.Server = a.TaskServer;
            this.Measurement = a.Metric;
            // A task server alert defaults to "GT" when ChangeType is null or empty.
            this.Comparison = string.IsNullOrEmpty(a.ChangeType) ? "GT" : a.ChangeType;
            this.Value = (float)a.Amount;
            this.NotifyUsers = a.Notify;
            this.NotifyAfterNoReport = a.Missing;
            this.MaximumNoReport = a.MaxMissing;
        }
        /// <summary>
        /// Keyed by the exact server string. The default comparer is case-sensitive.
        /// </summary>
        public void SentAlert(string server)
        {
            if (!_lastAlertSent.ContainsKey(server))
            {
                _lastAlertSent.Add(server, DateTime.Now);
            }
            else
            {
                _lastAlertSent[server] = DateTime.Now;
            }
        }
        public TimeSpan HowLongSinceLastAlert(string server)
        {
            if (_lastAlertSent.ContainsKey(server) == false)
            {
                // MaxValue means a server that has never been alerted counts as older than any
                // interval.
                return TimeSpan.MaxValue;
            }
            else
            {
                return DateTime.Now - _lastAlertSent[server];
            }
        }

        public override string ToString()
        {
            return "Server: " + this.Server + ": " + this.Measurement + " " + this.ComparisonType.ToString() + " " + this.Value.ToString();
        }

        /// <summary>
        /// Compares the configured servers with the given server (and processor) - allowing wildcards.
        /// A configured entry may name a processor after a backslash or forward slash; then both the server and the processor must match.
        /// </summary>
        /// <param name="server">The specific server name to match</param>
        /// <param name="processorName">The specific processor name to match</param>
        /// <param name="startWithEndsWithEnforced">Determines if a wildcard match must occur at the beginning or end of text - if true then "match 'tic'" will look for a match on starting with tic or end with tic, instead of tick with a tic embedded in the middle.</param>
        /// <returns>true if server matches the wildcard in one of the configured servers</returns>

        internal bool CompareWithWildcards(string server, string processorName, bool startWithEndsWithEnforced)
        {
            // An entry with a slash matches only when both the server part and the processor part
            // match. An entry without a slash matches any processor.
            foreach (var srv in this.SplitServers)
            {
                var serverToTest = srv;
                var processorWildcardToTest = "";
                {
                    //check for server including processor name;
                    var atoms = srv.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);//Split on backslash or forward slash, don't bother with empty entries.
                    if (atoms.Length > 1)
                    {
                        processorWildcardToTest = atoms[1].ToUpper();
                        serverToTest = atoms[0].ToUpper();
                        if (ModelMetricAlertSched.CompareWithWildcards(serverToTest, server, startWithEndsWithEnforced) && ModelMetricAlertSched.CompareWithWildcards(processorWildcardToTest, processorName, startWithEndsWithEnforced))
                        {
                            return true;
                        }
                        else
                        {
                            // A server-and-processor entry that fails is not retried as a
                            // server-only match.
                            continue;
                        }
                    }
                }
                if (ModelMetricAlertSched.CompareWithWildcards(serverToTest, server, startWithEndsWithEnforced))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exact, case-insensitive match with no wildcards. A null processor throws once an entry
        /// has a processor part.
        /// </summary>
        internal bool Compare(string server, string processor)
        {


            foreach (var srv in this.SplitServers)
            {
                var serverToTest = srv;
                {
                    //check for server including processor name;
                    var processorWildcardToTest = "";
                    var atoms = srv.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);//Split on backslash or forward slash, don't bother with empty entries.
                    if (atoms.Length > 1)
                    {
                        processorWildcardToTest = atoms[1].ToUpper();
                        serverToTest = atoms[0].ToUpper();
                        if (serverToTest.ToUpper() == server.ToUpper() && processorWildcardToTest.ToUpper() == processor.ToUpper())
                        {
                            return true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                if (serverToTest.ToUpper() == server.ToUpper())
                {
                    return true;
                }

            }
            return false;
        }

    }
}
