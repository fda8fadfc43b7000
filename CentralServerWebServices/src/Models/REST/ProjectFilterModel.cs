
/*
 * Holds one project file filter as plain settable values, with no checks; FilterType and Text are
 * free strings, not validated here.
 */
namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// A project's file filter.
    /// </summary>
    public class ProjectFilterModel
    {
        public string ExternalId { get; set; }
        public string ProjectId { get; set; }
        public bool Include { get; set; }
        public string FilterType { get; set; }
        public string Text { get; set; }
    }
}
