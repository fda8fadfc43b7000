using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telsavia.Tasks
{
    using Telsavia.Tasks.Alerts;
    using log4net;
    using System.Reflection;

    /// <summary>
    /// Model metric alert schedule
    /// </summary>
    public class ModelMetricAlertSched
    {
        public string Model { get; set; }
        public string Project { get; set; }

        /// <summary>
        /// The metric ID (e.g. FileSize, LOC, File.")
        /// </summary>
        /// <remarks>This supports wildcards</remarks>
        public string Metric { get; set; }

        /// <summary>
        /// The UnitConverted ChangeType to listen for
        /// </summary>
        public ChangeTypeEnum ChangeType { get; set; }

        /// <summary>
        /// The change direction to monitor for
        /// </summary>
        public ChangeDirectionEnum Direction { get; set; }

        /// <summary>
        /// The FirmGuidanceAlert, a container for configured parameters. 
        /// </summary>
        /// <remarks>
        /// Only populated for schedules that are a firm standard
        /// </remarks>
        public FirmGuidanceAlert FirmGuidanceAlert { get; set; }

        /// <summary>
        /// The change amount
        /// </summary>
        /// <remarks>If the change type is absolute, this is used as the upper-bound</remarks>
        public double Amount { get; set; }

        /// <summary>
        /// The time period in use
        /// </summary>
        public ChangeSinceEnum Since { get; set; }

        /// <summary>
        /// The optional notification level for this schedule
        /// </summary>
        public string Notify { get; set; }

        /// <summary>
        /// An optional ID for logging purposes
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The minimum hours in between before we will trigger again
        /// </summary>
        public int MinHoursBetween { get; set; }

        /// <summary>
        /// Hard-codes some general defaults
        /// </summary>
        public ModelMetricAlertSched()
        {
            Id = "-1";
            Amount = 10.0;
            ChangeType = ModelMetricAlertSched.ChangeTypeEnum.Number;
            Direction = ModelMetricAlertSched.ChangeDirectionEnum.Up;
            Since = ModelMetricAlertSched.ChangeSinceEnum.Previous;
            MinHoursBetween = 24;
        }

        /// <summary>
        /// Construct a ModelMetricAlertSched from a ModelMetricAlert from the database
        /// </summary>
        /// <param name="ma"></param>
        public ModelMetricAlertSched(ModelMetricAlert ma)
        {
            this.Id = ma.Id.ToString();
            this.Amount = (double)ma.Amount;
            this.Metric = ma.Operation;
            // Every database-loaded schedule uses the 24-hour cooldown, whatever the row holds.
            this.MinHoursBetween = 24;
            this.Notify = ma.Notify;
            this.Project = ma.Project;

            // Empty or unparseable values fall back to the same defaults as the parameterless
            // constructor. A bad value is only logged, so the schedule still loads with those
            // defaults.
            if (string.IsNullOrEmpty(ma.ChangeType))
            {
                this.ChangeType = ChangeTypeEnum.Number;
            }
            else
            {
                ChangeTypeEnum res = ChangeTypeEnum.Number;
                // Parsing ignores case. Enum.TryParse also accepts numeric strings, even ones
                // outside the defined values.
                if (!Enum.TryParse(ma.ChangeType, true, out res))
                {
                    log.Warn("Unable to parse model metric alert change type to a recognizable value. Change type is : " + (ma.ChangeType == null ? "{NULL}" : ma.ChangeType.ToString()));
                    this.ChangeType = ChangeTypeEnum.Number;
                }
                else
                {
                    this.ChangeType = res;
                }
            }

            if (string.IsNullOrEmpty(ma.Direction))
            {
                this.Direction = ChangeDirectionEnum.Up;
            }
            else
            {
                ChangeDirectionEnum res = ChangeDirectionEnum.Up;
                if (!Enum.TryParse(ma.Direction, true, out res))
                {
                    log.Warn("Unable to parse model metric alert change direction to a recognizable value. Change direction is : " + (ma.Direction == null ? "{NULL}" : ma.Direction.ToString()));
                    this.Direction = ChangeDirectionEnum.Up;
                }
                else
                {
                    this.Direction = res;
                }
            }

            if (string.IsNullOrEmpty(ma.Since))
            {
                this.Since = ChangeSinceEnum.Previous;
            }
            else
            {
                ChangeSinceEnum res = ChangeSinceEnum.Previous;
                if (!Enum.TryParse(ma.Since, true, out res))
                {
                    log.Warn("Unable to parse model metric alert change since to a recognizable value. Change since is : " + (ma.Since == null ? "{NULL}" : ma.Since.ToString()));
                    this.Since = ChangeSinceEnum.Previous;
                }
                else
                {
                    this.Since = res;
                }
            }

            this.Model = ma.Model;
        }

        /// <summary>
        /// Construct a firm guidance schedule from an existing schedule, a firm guidance object and values for low and high
        /// </summary>
        /// <param name="ma"></param>
        /// <param name="firm"></param>
        /// <param name="low"></param>
        /// <param name="high"></param>
        public ModelMetricAlertSched(ModelMetricAlert ma, FirmMetricGuidance firm, double low, double high) 
            : this(ma)
        {
            // The base constructor runs first, so ChangeType comes from the row. ToString's firm
            // text needs that value to be FirmStandards.
            this.FirmGuidanceAlert = new FirmGuidanceAlert(firm, low, high);
        }

        /// <summary>
        /// Check if the given project and model strings fall inside the scope of this schedule
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="modelName"></param>
        /// <returns></returns>
        public bool IsMatching(string projectName, string modelName)
        {
            // if we have a project value set the config project string is not wildcard
            // and the project string is not the current project, return false here.
            if (this.Project != "*")
            {
                if (!compareWithWildcards(this.Project, projectName))
                    return false;
            }

            // if we have a model value set the config model string is not wildcard
            // and the model string is not the current model, return false here.
            if (this.Model != "*")
            {
                if (!compareWithWildcards(this.Model, modelName))
                    return false;
            }

            return true;
        }

        // This lets us see when we last triggered on a metric
        // and should not report too often
        static Dictionary<string, DateTime> _LastTrigger
            = new Dictionary<string, DateTime>();

        /// <summary>
        /// Do we want to skip running the metric again because we recently 
        /// reported it?
        /// </summary>
        /// <returns></returns>
        public bool HasTriggeredTooRecently(string project, string model)
        {
            // clean project and model name
            string key = this.Id + "-" + project.ToUpper() + "-" + model.ToUpper();

            // A schedule that has never triggered is never suppressed.
            if (!_LastTrigger.ContainsKey(key))
                return false;

            // how many hours since the last run?
            if ((DateTime.Now - _LastTrigger[key]).TotalHours
                < this.MinHoursBetween)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Update the timestamp of the last time this schedule triggered
        /// </summary>
        public void RecordTrigger(string project, string model)
        {
            // clean project and model name
            string key = this.Id + "-" + project.ToUpper() + "-" + model.ToUpper();
            _LastTrigger[key] = DateTime.Now;
        }

        /// <summary>
        /// Displays the alert schedule in somewhat plaintext
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Project or Model is not "*", so its name appears blank in the text.
            string project = "Project: " + (this.Project == "*" ? "ALL" : this.Project);
            string model = "Model: " + (this.Model == "*" ? "ALL" : this.Model);
            string amount = this.Amount.ToString("F1");
            
            if (ChangeType == ChangeTypeEnum.FirmStandards)
            {
                var sbExtraConditions = "";
                // FirmGuidanceAlert is set only by the firm constructor. A FirmStandards schedule
                // built any other way throws NullReferenceException here. A factor of exactly 1.0
                // means no size adjustment, so the extra text is added only for other values.
                if ((this.FirmGuidanceAlert.Standard.LargeModelFactor != null &&
                        this.FirmGuidanceAlert.Standard.LargeModelFactor != 1.0) 
                    ||
                    (this.FirmGuidanceAlert.Standard.SmallModelFactor != null &&
                        this.FirmGuidanceAlert.Standard.SmallModelFactor != 1.0))
                {
                    // The opening parenthesis is never closed in this text.
                    sbExtraConditions = "(with additional factors for model sizes less than "
                     + FirmGuidanceAlert.LowEnd
                     + "MB or larger than "
                     + FirmGuidanceAlert.HighEnd
                     + "MB";
                }

                // OKUpper is used both as the top of OK and as the bottom of Concern. The {3}
                // placeholder appears twice.
                return String.Format("{0} {1}: Change triggered in {2} outside firm standard guidance. OK: 0 to {3}, Concern: {3} to {4}, Issue: over {4}. {5} ",
                    project,
                    model,
                    this.Metric,
                    FirmGuidanceAlert.Standard.OKUpper,
                    FirmGuidanceAlert.Standard.IssueLower,
                    sbExtraConditions
                    );
            }


            // Once the firm branch has returned above, only Absolute takes the else branch. Number
            // and Percentage are described as changes.
            if (ChangeType != ChangeTypeEnum.Absolute)
            {
                if (ChangeType == ChangeTypeEnum.Percentage)
                    amount += "%";
                
                switch (Direction)
                {
                    case ChangeDirectionEnum.Up:
                        amount += " upwards";
                        break;
                    case ChangeDirectionEnum.Down:
                        amount += " downwards";
                        break;
                    case ChangeDirectionEnum.Both:
                        amount += " in either direction";
                        break;
                }

                string range = "since previous measurement";
                if (Since == ChangeSinceEnum.LastWeek)
                    range = "since last week";
                if (Since == ChangeSinceEnum.LastMonth)
                    range = "since last month";
                if (Since == ChangeSinceEnum.LastThreeMonths)
                    range = "since last three months";

                return string.Format("{0} {1}: Change in {2} of more than {3} {4}",
                    project,
                    model,
                    this.Metric,
                    amount,
                    range
                    );
            }
            else
            {
                string rangeText = "";
                // Up, Down or Both on an Absolute schedule leave rangeText empty, so the text
                // reads "Metric  10.0".
                switch (Direction)
                {
                    case ChangeDirectionEnum.gt:
                        rangeText = "greater than";
                        break;

                    case ChangeDirectionEnum.lt:
                        rangeText = "less than";
                        break;
                }

                return string.Format("{0} {1}: {2} {3} {4}",
                        project,
                        model,
                        this.Metric,
                    rangeText,
                    amount
                    );
            }
        }

        /// <summary>
        /// Check the alert type based on the two given values, and return 
        /// whether or not this matches this alert.
        /// </summary>
        /// <param name="currentValue"></param>
        /// <param name="oldValue"></param>
        /// <returns></returns>
        public bool CheckAlert(double currentValue, double oldValue)
        {
            double changeValue = -1;

            switch (this.ChangeType)
            {
                case ChangeTypeEnum.Number:
                    changeValue = currentValue - oldValue;
                    break;
                case ChangeTypeEnum.Percentage:
                    // An oldValue of zero gives Infinity, NaN or -Infinity with no exception. A
                    // rise from 0 then passes an Up check, while 0 to 0 (NaN) fails every
                    // comparison. Example: 50 to 60 gives 20.
                    changeValue = ((currentValue - oldValue) / oldValue) * 100;
                    break;
                default:
                    // Absolute and FirmStandards schedules are not handled here. Absolute goes
                    // through the single-value overload, and FirmStandards has no check in this
                    // class.
                    throw new System.ApplicationException("Unexpected ChangeType: " + this.ChangeType.ToString());
            }

            // A gt or lt direction paired with Number or Percentage reaches this default and
            // throws.
            switch (this.Direction)
            {
                case ChangeDirectionEnum.Up:
                    return changeValue > this.Amount;

                case ChangeDirectionEnum.Down:
                    // Down compares against the negated size of Amount, so it fires only for a
                    // drop larger than Amount. Amount 10 and Amount -10 both mean a drop of 10.
                    return changeValue < -System.Math.Abs(this.Amount);

                case ChangeDirectionEnum.Both:
                    // Example: with Amount 10, both +12 and -12 fire, while a change of exactly 10
                    // does not.
                    return System.Math.Abs(changeValue) > this.Amount;

                default:
                    throw new System.ApplicationException("Unexpected Direction: " + this.Direction.ToString());
            }
        }

        /// <summary>
        /// Check a single value rather than trend for absolute mode
        /// </summary>
        /// <param name="currentValue"></param>
        /// <returns></returns>
        public bool CheckAlert(double currentValue)
        {
            // Only gt and lt are valid here. Up, Down or Both on an Absolute schedule throws
            // below.
            if (this.ChangeType == ChangeTypeEnum.Absolute)
            {
                switch (this.Direction)
                {
                    case ChangeDirectionEnum.gt:
                        return currentValue > this.Amount;
                 
                    case ChangeDirectionEnum.lt:
                         return currentValue < this.Amount;

                    default:
                        throw new System.ApplicationException("Unexpected Direction: " + Direction.ToString());
                }
            }
            else
                throw new InvalidOperationException("Model Alert: Can only check single values in Absolute mode.");
        }

        /// <summary>
        /// Compares two strings where one string might have wildcards and returns true if the match is found.
        /// This is exposed for unit testing purposes.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="actual"></param>
        /// <returns></returns>
        public static bool CompareWithWildcards(string config, string actual)
        {
            return compareWithWildcards(config, actual);
        }

        /// <summary>
        /// Compares two strings where one string might have wildcards and returns true if the match is found.
        /// This is exposed for unit testing purposes.
        /// 
        /// After adding in this wrapper, a new version was added to compareWithWildcards.  It is still being
        /// tested before it is adopted everywhere.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="actual"></param>
        /// <returns></returns>
        public static bool CompareWithWildcards(string config, string actual, bool startsWithEndsWithEnforced)
        {
            // The flag is ignored. Calling this overload always uses the anchored match.
            return compareWithWildcardsStartsWithEndsWithEnforced(config, actual);
        }

        /// <summary>
        /// Compares two strings where one string might have wildcards and returns true if the match is found.
        ///
        /// An asterisk should make this wildcard.
        ///
        /// THIS DOES NOT CURRENTLY ENFORCE THE " START OF STRING match MUST EQUAL " OR " END OF STRING MATCH MUST  EQUAL"
        /// </summary>
        /// <param name="config"></param>
        /// <param name="actual"></param>
        /// <returns></returns>
        private static bool compareWithWildcards(string config, string actual)
        {
            if (config == null) return false;
            if (actual == null) return false;

            // Exact case-insensitive equality is checked before any regex. A config of "*" is
            // matched only by an actual value of "*" or, through the pattern, by any non-empty
            // value.
            if (config.ToUpper() == actual.ToUpper())
                return true;

            if (config.Contains("*"))
            {
                try
                {
                    // The pattern is not anchored, so it can match anywhere in the value. Each
                    // asterisk needs at least one character, so "Tower*" matches "Tower A" and
                    // "Old Tower B" but not "Tower" alone, unless the exact check above already
                    // matched it.
                    Regex re = new Regex(Regex.Escape(config).Replace("\\*", ".+"), RegexOptions.IgnoreCase);
                    return re.IsMatch(actual);
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Compares two strings where one string might have wildcards and returns true if the match is found.
        ///
        /// An asterisk should make this wildcard.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="actual"></param>
        /// <returns></returns>
        private static bool compareWithWildcardsStartsWithEndsWithEnforced(string config, string actual)
        {
            if (config == null) return false;
            if (actual == null) return false;
            
            if (config.ToUpper() == actual.ToUpper())
                return true;
            
            if (config.Contains("*"))
            {
                try
                {
                    // Escaping first makes every character in the config literal, so a dot or
                    // bracket in a project name cannot act as a regex operator. The escaped
                    // asterisk "\*" is then the only token turned back into a wildcard.
                    string regexString = Regex.Escape(config);

                    /*
                     * repair the * to .+
                     */
                    regexString = regexString.Replace("\\*", ".+");

                    /*
                     * make this regex match the whole thing
                     */
                    regexString = "^" + regexString + "$";

                    Regex re = new Regex(regexString, RegexOptions.IgnoreCase);

                    return re.IsMatch(actual);
                }
                catch
                {
                }
            }

            return false;
        }

        #region Some enums to make this easier to read
        /// <summary>
        /// gt and lt apply only to Absolute schedules, while Up, Down and Both apply only to Number
        /// and Percentage. The names are matched case-insensitively when parsed from the database.
        /// </summary>
        public enum ChangeDirectionEnum
        {
            Up,
            Down,
            Both,
            gt,
            lt
        }

        public enum ChangeSinceEnum
        {
            Previous,
            LastWeek,
            LastMonth,
            LastThreeMonths
        }

        public enum ChangeTypeEnum
        {
            Number,
            Percentage,
            Absolute,
            FirmStandards
        }
        #endregion

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
