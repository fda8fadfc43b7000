using Dalrafen.SkyScraperMonitor;
using Dalrafen.SkyScraperMonitor.ModelScanRefactor;

namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// The scan switch for SearchParameters, which hold the scan type as UseSearchApi: the same
    /// rule as ScanSwitchHelperNew, answered as true for search.
    /// </summary>
    public class ScanSwitchHelper : ScanSwitchHelperNew
    {
        public ScanSwitchHelper(Log4NetExt logExt) : base(logExt)
        { }

        internal new bool GetScanType(string folderUrn, bool forceContent)
        {
            return base.GetScanType(folderUrn, forceContent) == SearchParametersNew.SearchApiType.Search;
        }
    }
}
