namespace AdministratorConsole.Models.Shared.CustomTaskConfig
{
    /// <summary>
    /// Pairs the text shown in a selection list with the value sent back when that option is
    /// chosen.
    /// </summary>
    public class SyncTaskModelOption
    {
        /// <summary>
        /// The display text of the option
        /// </summary>
        public string DisplayText { get; set; }
        /// <summary>
        /// The value/id of the option
        /// </summary>
        public string Value { get; set; }
    }
}
