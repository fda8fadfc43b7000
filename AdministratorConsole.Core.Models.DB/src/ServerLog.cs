using log4net;
using log4net.Config;
using System;
using System.Data.SqlClient;
using System.Linq.Expressions;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// A plain serializable record with no table mapping, unlike the entities beside it.
    /// </summary>
    [Serializable()]
    public class ServerLog
    {
        public LogType ServerLogType { get; set; }
        public string Project { get; set; }
        public string Username { get; set; }
        public string Detail { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
