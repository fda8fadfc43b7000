using System;

namespace AdministratorConsole.Models
{
    /// <summary>
    /// A database backup file of the server page, grouped by database name.
    /// </summary>
    public class Backup
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>
    /// The Revit Server a server or task management page is about.
    /// </summary>
    public class RevitServer
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// The certificate the certificates page asks the local server to issue.
    /// </summary>
    public class Certificate
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }
}
