namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per door instance exported from a model (the project database's Doors table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Doors : RevitElementInstance
    {
        public string HostId { get; set; }
        public string FromRoom { get; set; }
        public string ToRoom { get; set; }
        public double? SillHeight { get; set; }
        public double? HeadHeight { get; set; }
        public string FireRating { get; set; }
        public string Hardware { get; set; }
    }
}
