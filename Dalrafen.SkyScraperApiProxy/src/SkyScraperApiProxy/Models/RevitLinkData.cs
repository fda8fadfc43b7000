using System.Collections.Generic;

namespace Dalrafen.SkyScraperApiProxy.Models
{
    /// <summary>
    /// A published Revit model and the files it links (ACC rcm linked-files api).
    /// </summary>
    public class RevitLinkData
    {
        public RevitLinkedFile HostModel { get; set; }
        public List<RevitLinkedFile> LinkedModels { get; set; } = new List<RevitLinkedFile>();
    }

    /// <summary>
    /// One page of the linked-files answer.
    /// </summary>
    public class RevitLinkDataResponse
    {
        public RevitLinkedFile hostFile { get; set; }
        public RevitLinkedFiles linkedFiles { get; set; }
    }

    public class RevitLinkedFiles
    {
        public List<RevitLinkedFile> results { get; set; }
        public RevitLinkPagination pagination { get; set; }
    }

    public class RevitLinkPagination
    {
        public string nextUrl { get; set; }
    }

    public class RevitLinkedFile
    {
        public string fileUrn { get; set; }
        public string versionUrn { get; set; }
        public string name { get; set; }
    }
}
