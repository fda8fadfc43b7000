/*
 * Classifies one performance metric as OK, Concern or Issue against a firm guidance standard. When
 * the model's file size falls in the large or small band set by LowEnd and HighEnd, the thresholds
 * are first widened by that band's factor.
 */
namespace Telsavia.Tasks.Alerts
{
    public class FirmGuidanceAlert
    {
        public enum GuidanceStatus
        {
            OK,
            Concern,
            Issue,
            Unknown
        }
        /// <summary>
        /// Holds the thresholds (OKUpper, IssueLower), the band factors and the metric name checked
        /// in Check.
        /// </summary>
        public FirmMetricGuidance Standard { get; set; }

        /// <summary>
        /// The size band limits are in megabytes, since Check multiplies them by 1048576 before
        /// comparing to a byte count.
        /// </summary>
        public long LowEnd { get; set; }
        public long HighEnd { get; set; }

        /// <summary>
        /// The double limits are truncated toward zero, so 2.9 becomes 2.
        /// </summary>
        public FirmGuidanceAlert(FirmMetricGuidance std, double low, double high)
        {
            this.Standard = std;
            LowEnd = (long)low;
            HighEnd = (long)high;
        }

        /// <summary>
        /// Example with OKUpper 100, IssueLower 200 and LargeModelFactor 1.5 on a large file: 140
        /// is OK, 250 is Concern and 310 is Issue.
        /// </summary>
        public GuidanceStatus Check(RevitPerformance metric, long filesize)
        {
            // A metric with no value is Unknown, even for the "File Size" standard, which does not
            // read it.
            if ( !metric.Metric.HasValue)
                return GuidanceStatus.Unknown;
            long value = (long)metric.Metric.Value;
            bool special = false;
            // The "File Size" standard grades the model size, not the metric, and it skips both
            // size bands.
            if (Standard.Metric == "File Size")
            {
                special = true;
                value = metric.ModelSize;
            }

            // A file at or above HighEnd megabytes uses the large-model factor. This test runs
            // before the small band, so it wins if the bands overlap.
            if ( !special && filesize >= HighEnd * 1048576)
            {
                // large model where graph is a little more forgiving
                if (value < (long)(Standard.OKUpper.Value * Standard.LargeModelFactor))
                    return GuidanceStatus.OK;
                // The value must be strictly above the scaled IssueLower to be an Issue; a value
                // equal to either scaled bound is a Concern.
                if (value > (long)(Standard.IssueLower.Value * Standard.LargeModelFactor))
                    return GuidanceStatus.Issue;
                else 
                    return GuidanceStatus.Concern;
            }

            // A file size of zero skips the small band, so an unknown size is graded against the
            // plain thresholds.
            if ( !special && filesize > 0 && filesize <= LowEnd * 1048576)
            {
                // small model where graph is a little more forgiving
                if (value < (long)(Standard.OKUpper.Value  * Standard.SmallModelFactor))
                    return GuidanceStatus.OK;
                if (value > (long)(Standard.IssueLower.Value * Standard.SmallModelFactor))
                    return GuidanceStatus.Issue;
                else 
                    return GuidanceStatus.Concern;
            }

            // The bounds are exclusive: a value of exactly OKUpper or exactly IssueLower is a
            // Concern.
            if (value < Standard.OKUpper.Value)
                return GuidanceStatus.OK;
            if (value > Standard.IssueLower.Value)
                return GuidanceStatus.Issue;

            return GuidanceStatus.Concern;
        }
    }

}
