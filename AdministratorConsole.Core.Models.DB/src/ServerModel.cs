using log4net;
using System;
using System.Linq;
using log4net.Config;

namespace AdministratorConsole.Core.Models.DB
{
    public class ServerModel
    {
        public int Id { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public string URN { get; set; }
        public string ProjectId { get; set; }
        public string Title
        {
            get
            {
                // Empty parts are kept, so a trailing separator makes Title empty; "a/b" gives
                // "b".
                string[] parts = Name.Split(new char[] { '\\', '/' });
                return parts.Last();
            }
        }
    }
}
