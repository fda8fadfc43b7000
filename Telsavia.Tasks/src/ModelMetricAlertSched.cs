/*
 * Holds one model metric alert rule, parsed from a database row, and decides whether measured
 * values break it. Number and Percentage rules test the change between an old and a new value,
 * Absolute rules test one value against Amount, and Direction chooses the test; FirmStandards
 * rules carry a FirmGuidanceAlert instead. IsMatching picks the projects and models a rule covers
 * through wildcard patterns. HasTriggeredTooRecently and RecordTrigger space out repeats through a
 * static table shared by every instance.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telsavia.Tasks
{
	public class ModelMetricAlertSched
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Static, so recorded triggers outlive any single rule instance; keys combine Id with the
		/// upper-cased project and model, and every rule built by the parameterless constructor
		/// shares Id "-1".
		/// </summary>
		private static Dictionary<string, DateTime> _LastTrigger = new Dictionary<string, DateTime>();

		public string Model { get; set; }

		public string Project { get; set; }

		public string Metric { get; set; }


		public enum ChangeTypeEnum
        {
			Number, 
			Percentage,
			Absolute,
			FirmStandards
		}
		public ChangeTypeEnum ChangeType { get; set; }


		public enum ChangeDirectionEnum
        {
			Up,
			Down,
			Both,
			/// <summary>
			/// gt and lt apply only to Absolute rules; Up, Down and Both apply only to change
			/// rules.
			/// </summary>
			gt,
			lt
        }
		public ChangeDirectionEnum Direction { get; set; }

		public Telsavia.Tasks.Alerts.FirmGuidanceAlert FirmGuidanceAlert { get; set; }

		public double Amount { get; set; }


		public enum ChangeSinceEnum
        {
			Previous,
			LastWeek,
			LastMonth,
			LastThreeMonths
        }
		public ChangeSinceEnum Since { get; set; }

		public string Notify { get; set; }

		public string Id { get; set; }

		public int MinHoursBetween { get; set; }

		public ModelMetricAlertSched()
        {
			Id = "-1";
			this.Amount = 10;
			this.ChangeType = ModelMetricAlertSched.ChangeTypeEnum.Number;
			this.Direction = ModelMetricAlertSched.ChangeDirectionEnum.Up;
			this.Since = ModelMetricAlertSched.ChangeSinceEnum.Previous;
			MinHoursBetween = 24;
        }

        public ModelMetricAlertSched(ModelMetricAlert ma)
        {
			this.Id = ma.Id.ToString();
			this.Amount = (double)ma.Amount;
			this.Metric = ma.Operation;
			MinHoursBetween = 24;
			Notify = ma.Notify;
			this.Project = ma.Project;

			if (string.IsNullOrEmpty(ma.ChangeType))
            {
				ChangeType = ChangeTypeEnum.Number;
            }
			else
            {
				var tempType = ChangeTypeEnum.Number;
				// TryParse ignores case and also accepts numeric strings, so "percentage" and "1"
				// both give Percentage.
				var parsed = Enum.TryParse<ChangeTypeEnum>(ma.ChangeType, true, out tempType);
				if (! parsed)
                {
					
					// A value such as "FirmStandard" fails the parse but starts with FIRMSTANDARD,
					// so it still maps to FirmStandards; any other unparsed value falls back to
					// Number with a warning.
					if (ma.ChangeType.ToUpper().StartsWith("FIRMSTANDARD"))
                    {
						ChangeType = ChangeTypeEnum.FirmStandards;
					}
					else
                    {
						log.Warn("Unable to parse model metric alert change type to a recognizable value. Change type is : " + (ma.ChangeType == null ? "{NULL}" : ma.ChangeType.ToString()));
						ChangeType = ChangeTypeEnum.Number;
					}
                }
				else
                {
					ChangeType = tempType;
                }
            }

			if (string.IsNullOrEmpty(ma.Direction))
            {
				Direction = ChangeDirectionEnum.Up;
            }
			else
            {
				var tempType = ChangeDirectionEnum.Up; ;
				var parsed = Enum.TryParse<ChangeDirectionEnum>(ma.Direction, true, out tempType);
				if (!parsed)
				{
					log.Warn("Unable to parse model metric alert change direction to a recognizable value. Change direction is : " + (ma.Direction == null ? "{NULL}" : ma.Direction.ToString()));
					Direction = ChangeDirectionEnum.Up;
				}
				else
				{
					Direction = tempType;
				}
			}

			if (string.IsNullOrEmpty(ma.Since))
			{
				Since = ChangeSinceEnum.Previous;
			}
			else
			{
				var tempType = ChangeSinceEnum.Previous; ;
				var parsed = Enum.TryParse<ChangeSinceEnum>(ma.Since, true, out tempType);
				if (!parsed)
				{
					log.Warn("Unable to parse model metric alert change since to a recognizable value. Change since is : " + (ma.Since == null ? "{NULL}" : ma.Since.ToString()));
					Since = ChangeSinceEnum.Previous;
				}
				else
				{
					Since = tempType;
				}
			}

			this.Model = ma.Model;
		}

		public ModelMetricAlertSched(ModelMetricAlert ma, FirmMetricGuidance firm, double low, double high) : this (ma)
        {
			// The chained constructor runs first, so ChangeType is already set from the row; low
			// and high are the size bounds InitAlerts reads from settings.
			this.FirmGuidanceAlert = new Alerts.FirmGuidanceAlert(firm, low, high);
		}

		public bool IsMatching(string projectName, string modelName)
        {
			// A pattern of "*" matches any name, even null; a null Project or Model that is not
			// "*" never matches.
			if (this.Project != "*")
            {
				if (!compareWithWildcards(this.Project, projectName))
                {
					return false;
                }
            }

			if (this.Model != "*")
            {
				if (!compareWithWildcards(this.Model, modelName))
                {
					return false;
                }
            }

			return true;
		}

		public bool HasTriggeredTooRecently(string project, string model)
		{
			// With MinHoursBetween 24, a trigger recorded 5 hours ago gives true and one recorded
			// 30 hours ago gives false.
			var key = this.Id + "-" + project.ToUpper() + "-" + model.ToUpper();
			if (!_LastTrigger.ContainsKey(key))
			{
				return false;
			}
			else
			{
				var hours = (DateTime.Now - _LastTrigger[key]).TotalHours;
				if (hours < this.MinHoursBetween)
                {
					return true;
                }
				return false;
			}
		}
		public void RecordTrigger(string project, string model)
		{
			var key = this.Id + "-" + project.ToUpper() + "-" + model.ToUpper();
			// Overwrites any earlier time, so the gap is measured from the latest trigger.
			_LastTrigger[key] = DateTime.Now;
		}

		public override string ToString()
		{
			string projectName = "Project: " + (this.Project == "*" ? "ALL" : this.Project);
			string modelName = "Model: " + (this.Model == "*" ? "ALL" : this.Model);

			// Amount 10 renders as "10.0"; a Percentage rule with Direction Up reads "10.0%
			// upwards".
			string notifyAmount = this.Amount.ToString("F1");

			if (this.ChangeType == ChangeTypeEnum.FirmStandards)
            {
				var addOns = "";
				// && binds tighter than ||, so the note is added when either size factor is set
				// and differs from 1.
				if (this.FirmGuidanceAlert.Standard.LargeModelFactor != null && this.FirmGuidanceAlert.Standard.LargeModelFactor != 1 || this.FirmGuidanceAlert.Standard.SmallModelFactor != null && this.FirmGuidanceAlert.Standard.SmallModelFactor != 1) {
					addOns = "(with additional factors for model sizes less than " + this.FirmGuidanceAlert.LowEnd + "MB or larger than " + this.FirmGuidanceAlert.HighEnd + "MB";
				}
				return string.Format("{0} {1}: Change triggered in {2} outside firm standard guidance. OK: 0 to {3}, Concern: {3} to {4}, Issue: over {4}. {5} ", projectName, modelName, this.Metric, this.FirmGuidanceAlert.Standard.OKUpper, this.FirmGuidanceAlert.Standard.IssueLower, addOns);
			}

			if (this.ChangeType != ChangeTypeEnum.Absolute)
			{
				if (this.ChangeType == ChangeTypeEnum.Percentage)
				{
					notifyAmount += "%";
				}

				// gt and lt add no wording in this branch.
				switch (this.Direction)
				{
					case ChangeDirectionEnum.Up:
						notifyAmount += " upwards";
						break;
					case ChangeDirectionEnum.Down:
						notifyAmount += " downwards";
						break;
					case ChangeDirectionEnum.Both:
						notifyAmount += " in either direction";
						break;
				}

				string timePeriod = "since previous measurement";

				if (this.Since == Telsavia.Tasks.ModelMetricAlertSched.ChangeSinceEnum.LastWeek)
				{
					timePeriod = "since last week";
				}
				if (this.Since == Telsavia.Tasks.ModelMetricAlertSched.ChangeSinceEnum.LastMonth)
				{
					timePeriod = "since last month";
				}
				if (this.Since == Telsavia.Tasks.ModelMetricAlertSched.ChangeSinceEnum.LastThreeMonths)
				{
					timePeriod = "since last three months";
				}

				return string.Format("{0} {1}: Change in {2} of more than {3} {4}", projectName, modelName, this.Metric, notifyAmount, timePeriod);
			}
			else
			{
				var gtlt = "";
				switch (this.Direction)
				{
					case ChangeDirectionEnum.gt:
						gtlt = "greater than";
						break;
					case ChangeDirectionEnum.lt:
						gtlt = "less than";
						break;
				}

				// An Absolute gt rule covering all projects and models with Amount 500 reads
				// "Project: ALL Model: ALL: X greater than 500.0".
				return string.Format("{0} {1}: {2} {3} {4}", projectName, modelName, this.Metric, gtlt, notifyAmount );
			}
		}

		public bool CheckAlert(double currentValue, double oldValue)
        {
			double change = -1;
			switch (ChangeType)
            {
				case ChangeTypeEnum.Number:
					 change = currentValue - oldValue;
					break;
				case ChangeTypeEnum.Percentage:
					// Relative to oldValue: 100 to 120 gives 20; an oldValue of 0 gives infinity,
					// or NaN when both values are 0, and NaN fails every direction test below.
					change = (currentValue - oldValue) / oldValue * 100;
					break;
				default:
					// Absolute and FirmStandards rules cannot be checked as a change and throw
					// here.
					throw new ApplicationException("Unexpected ChangeType: " + this.ChangeType.ToString());
            }

			switch(Direction)
			{
				case ChangeDirectionEnum.Up:
					// Amount keeps its sign here: a Number change from 100 to 105 with Amount 3
					// gives 5 > 3, true.
					return change > Amount;

				case ChangeDirectionEnum.Down:
					// The sign of Amount is ignored, so an Amount of 10 or -10 fires on drops of more than 10.
					return change < -Math.Abs(Amount);

				case ChangeDirectionEnum.Both:
					// A change of -15 with Amount 10 gives 15 > 10, true.
					return Math.Abs(change) > Amount;

				default:
					throw new ApplicationException("Unexpected Direction: " + this.Direction.ToString());
			}
        }

		public bool CheckAlert(double currentValue)
        {
			// Only Absolute rules with gt or lt are valid here; any other rule throws.
			if (ChangeType == ChangeTypeEnum.Absolute)
            {
				switch (Direction)
				{
					case ChangeDirectionEnum.gt:
						return currentValue > Amount;

					case ChangeDirectionEnum.lt:
						return currentValue < Amount;

					default:
						throw new ApplicationException("Unexpected Direction: " + this.Direction.ToString());
				}
			}
			else
            {
				throw new InvalidOperationException("Model Alert: Can only check single values in Absolute mode.");
            }
		}

		public static bool CompareWithWildcards(string config, string actual)
        {
			return compareWithWildcards(config, actual);
		}
		/// <summary>
		/// The flag is not consulted: this overload always performs the anchored match.
		/// </summary>
		public static bool CompareWithWildcards(string config, string actual, bool startsWithEndsWithEnforced)
		{
			return compareWithWildcardsStartsWithEndsWithEnforced(config, actual);
		}
		private static bool compareWithWildcards(string config, string actual)
        {
			if (config == null)
			{
				return false;
			}

			if (actual == null)
			{
				return false;
			}

			// An exact match ignoring case is tried before any pattern, so a config containing '*'
			// still matches the same literal text.
			if (config.ToUpper() == actual.ToUpper())
            {
				return true;
            }

			if (config.Contains("*"))
            {
				// Any exception from building or running the regex is swallowed, and the method
				// returns false.
				try
				{
					// Each '*' becomes '.+', which needs at least one character, and the pattern
					// is not anchored, so "Rev*" matches "Revit" and "MyRevit" but not "Rev".
					Regex wildcard = new Regex(Regex.Escape(config).Replace("\\*", ".+"), RegexOptions.IgnoreCase);
					return wildcard.IsMatch(actual);
				}
				catch
				{
				}
			}
			return false;
		}

        private static bool compareWithWildcardsStartsWithEndsWithEnforced(string config, string actual)
        {
            if (config == null)
            {
                return false;
            }

            if (actual == null)
            {
                return false;
            }

            if (config.ToUpper() == actual.ToUpper())
            {
                return true;
            }

            if (config.Contains("*"))
            {
                try
                {
                    var wildEscape = Regex.Escape(config);
                    wildEscape = wildEscape.Replace("\\*", ".+");
                    // Anchoring makes the pattern cover the whole name: "Rev*" matches "Revit" but
                    // not "MyRevit".
                    wildEscape = "^" + wildEscape + "$";
                    Regex wildcard = new Regex(wildEscape, RegexOptions.IgnoreCase);
                    return wildcard.IsMatch(actual);
                }
                catch
                {
                }
            }
            return false;
        }
    }
}
