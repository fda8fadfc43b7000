namespace CentralServerWebServices.Models.REST
{
    /// <summary>Where and with what a project is to be archived.</summary>
    public class ArchiveProjectRequest
    {
        public string ArchiveLocation { get; set; }
        public bool ArchiveArtifacts { get; set; }
        public int ArchiveBackupCount { get; set; }
    }
}
