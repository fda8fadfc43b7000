/*
 * Describes one threshold alert on a server metric, built from either a server alert row or a task
 * server alert row. It is matched against a reporting server and process. The Server field may
 * list several targets separated by ';' or ',', each optionally written as machine\process or
 * machine/process. Send times are kept per server so callers can space out repeat notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks
{
	public class HealthAlert
	{
		/// <summary>
		/// Keyed by the exact server string passed in, so the same name in different case gets
		/// separate entries.
		/// </summary>
		private Dictionary<string, DateTime> _lastAlertSent = new Dictionary<string, DateTime>();

		public string Server { get; set; }
		public string Measurement { get; set; }

		private string _comparison;
		public string Comparison
		{
			get { return _comparison; }
			set
			{
				_comparison = value;
				// Matching ignores case; any value other than GT or LT throws, and a null value
				// throws from ToUpper.
				switch (_comparison.ToUpper())
				{
					case "GT":
						ComparisonType = ComparisonTypeEnum.GreaterThan;
						break;
					case "LT":
						ComparisonType = ComparisonTypeEnum.LessThan;
						break;
					default:
						throw new ArgumentException("Unrecognized Comparison Type: " + _comparison);
				}
			}
		}

		public enum ComparisonTypeEnum { GreaterThan = 0, LessThan = 1 }
		public ComparisonTypeEnum ComparisonType { get; private set; }

		public float Value { get; set; }

		public string NotifyUsers { get; set; }

		public double NotifyAfterNoReport { get; set; }

		public List<string> SplitServers
		{
			get
            {
				if (Server == null)
				{
					return new List<string>();
				}
				// Entries are split on ';' or ',' and trimmed, so "A, B" yields "B", and
				// "A;;B" keeps an empty entry.
				return Server.Split(new char[] { ';', ',' }).Select(s => s.Trim()).ToList();
            }
		}


		public double MaximumNoReport { get; set; }

		public HealthAlert()
        {
			// Only this constructor sets -1; the row-based constructors copy MaxMissing instead.
			MaximumNoReport = -1;
		}

		public HealthAlert(ServerMetricAlert a)
		{
			Server = a.LocalServer;
			Measurement = a.Metric;
			// Assigning Comparison runs its validation, so a row with an unrecognized change type
			// fails construction.
			Comparison = a.ChangeType;
			Value = (float)a.Amount;
			NotifyUsers = a.Notify;
			NotifyAfterNoReport = a.Missing;
			MaximumNoReport = a.MaxMissing;
		}

		public HealthAlert(TaskServerMetricAlert a)
		{
			Server = a.TaskServer;
			Measurement = a.Metric;
			// Task server rows with no change type default to greater-than.
			Comparison = string.IsNullOrEmpty(a.ChangeType) ? "GT" : a.ChangeType;
			Value = (float)a.Amount;
			NotifyUsers = a.Notify;
			NotifyAfterNoReport = a.Missing;
			MaximumNoReport = a.MaxMissing;
		}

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
			if (!_lastAlertSent.ContainsKey(server))
			{
				// A server never alerted on reports the largest TimeSpan, so it passes any
				// minimum-gap test.
				return TimeSpan.MaxValue;
			}
			else
			{
				return DateTime.Now - _lastAlertSent[server];
			}
		}

		public override string ToString()
		{
			return "Server: " + Server + ": " + Measurement + " " + ComparisonType.ToString() + " " + Value.ToString();
		}

        internal bool CompareWithWildcards(string server, string processorName, bool startWithEndsWithEnforced)
        {
            foreach (var srv in SplitServers)
            {
				string machine = srv;
				string pname = "";
				// Only the first two parts are used: "SRV1\Worker\x" compares machine SRV1 and
				// process WORKER; an entry without a separator matches on the machine alone,
				// whatever the process.
				var split = srv.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length > 1)
				{
					pname = split[1].ToUpper();
					machine = split[0].ToUpper();

					// Both parts use the anchored wildcard match whatever
					// startWithEndsWithEnforced holds.
					if (ModelMetricAlertSched.CompareWithWildcards(machine, server, startWithEndsWithEnforced)
						&& ModelMetricAlertSched.CompareWithWildcards(pname, processorName, startWithEndsWithEnforced))
					{
						return true;
					}
				}
				else
				{
					if (ModelMetricAlertSched.CompareWithWildcards(machine, server, startWithEndsWithEnforced))
					{
						return true;
					}
				}
			}
			return false;
		}

		internal bool Compare(string server, string processor)
		{
			foreach (var srv in SplitServers)
			{
				string machine = srv;
				string pname = "";
				var split = srv.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length > 1)
				{
					pname = split[1].ToUpper();
					machine = split[0].ToUpper();

					// Exact comparison ignoring case; '*' has no special meaning here.
					if ((machine.ToUpper() == server.ToUpper())
						&& (pname.ToUpper() == processor.ToUpper()))
					{
						return true;
					}
				}
				else
				{
					if (machine.ToUpper() == server.ToUpper())
					{
						return true;
					}
				}
			}
			return false;

		}
	}
}
