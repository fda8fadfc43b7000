using log4net;
using log4net.Config;
using System;
using System.Xml.Xsl;

namespace AdministratorConsole.Core.Models.DB
{
    public class ServerFile : ServerItem
    {
        public ServerFile()
            : base()
        {
            // Each new file gets a fresh GUID string as its Id.
            this.Id = Guid.NewGuid().ToString();
        }
    }
}
