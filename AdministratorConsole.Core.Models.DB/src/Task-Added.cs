using System;

namespace AdministratorConsole.Core.Models.DB
{
    public partial class Task
    {
        /// <summary>
        /// Name of the task's project, filled by callers that have the project at hand; it is not
        /// a column.
        /// </summary>
        public string ProjectName { get; set; }

        public string TaskTypeName
        {
            get
            {
                return TypeName;
            }
        }

        /// <summary>
        /// The server part of Processor, which task servers write as "server\name"; null while no
        /// processor has claimed the task.
        /// </summary>
        public string ProcessingServer
        {
            get
            {
                if (String.IsNullOrEmpty(Processor))
                {
                    return null;
                }
                int separator = Processor.IndexOf('\\');
                return separator < 0 ? Processor.Trim() : Processor.Substring(0, separator).Trim();
            }
        }

        /// <summary>
        /// A server-scoped task runs on the server it was created for (Server); one with no
        /// server recorded can run anywhere.
        /// </summary>
        public bool CanBeProcessedByTaskServer(string server)
        {
            return String.IsNullOrEmpty(Server) || String.Equals(Server.Trim(), server?.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
