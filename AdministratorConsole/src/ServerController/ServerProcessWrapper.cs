using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models
{
    /// <summary>
    /// One row of a server process (archive or restore) list.
    /// </summary>
    public class ServerProcessWrapper
    {
        public ServerProcessWrapper(ServerProcess serverProcess)
        {
            ServerProcess = serverProcess;
        }

        public ServerProcess ServerProcess { get; }
    }
}
