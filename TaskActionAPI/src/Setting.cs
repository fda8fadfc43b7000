namespace TaskActionAPI
{
    /// <summary>
    /// One system setting handed to the actions, e.g. category "PROJECTWISE", name "Server".
    /// </summary>
    public class Setting
    {
        public string Category { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
