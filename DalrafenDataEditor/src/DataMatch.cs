namespace DalrafenDataEditor
{
    /// <summary>Usefule for creating a list of missing, matched, and extraneous data between the model and an associated database table.</summary>
    public class DataMatch
    {
        /// <summary>
        /// Matched means both sides exist, NoData means model row only, and NoRevit means
        /// additional row only.
        /// </summary>
        public enum MatchTypeEnum { Matched, NoData, NoRevit }

        public MatchTypeEnum MatchType { get; set; }
        public string UniqueId { get; set; }
        public string MatchInfo { get; set; }
    }
}
