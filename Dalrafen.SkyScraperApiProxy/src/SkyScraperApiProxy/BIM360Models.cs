using System;
using log4net;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Utility handed out by BIM360Api; no caller here uses any of its calls, so it only has its constructor.
    /// </summary>
    public class BIM360Models
    {
        public BIM360Models(Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
        { }
    }
}
