using log4net;
using log4net.Config;
using System;
using System.Linq;
using System.IO;
using System.Xml.Xsl;

namespace AdministratorConsole.Core.Models.DB
{
    public class ServerItem
    {
        public string Id { get; set; }
        public string Path { get; set; }
 
        public string Name
        {
            get
            {
                // Splits on backslash only and drops empty parts, so "a\b\" gives "b".
                string[] parts = Path.Split(new char[] { '\\'}, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0)
                {
                    return parts.Last();
                }
                else
                {
                    // A path that is empty or only backslashes yields an empty name.
                    return "";
                }
            }
        }

    }
}
