using log4net;
using log4net.Config;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// This type has no table mapping or change notification, so a DataContext never tracks or
    /// saves it.
    /// </summary>
    public class SystemLog
    {
        public SystemLog()
        {
            // Log starts as an empty list so callers can append without a null check. The public
            // setter can still replace it with null.
            this.Log = new List<string>();
        }

        public string Category { get; set; }
        public string FullPath { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public string FormattedSize { get; set; }
        public DateTime LastModified { get; set; }
        public IList<string> Log { get; set; }
    }
}
