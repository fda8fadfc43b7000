namespace Telsavia.Tasks.ProjectMonitors
{
    /// <summary>
    /// A project's stored working folder and the path its folder id now leads to.
    /// </summary>
    internal class WorkingFolders
    {
        public string OriginalPath { get; set; }
        public string NewPath { get; set; }
    }
}
