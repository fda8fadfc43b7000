namespace Dalrafen.IProjectMonitor.Win32Replacements
{
    /// <summary>
    /// The file system watcher the file-based monitor watches project folders with.
    /// </summary>
    public class FileSystemWatcher : System.IO.FileSystemWatcher
    {
        public FileSystemWatcher(string path) : base(path) { }
    }
}
