/*
 * Describes one webhook subscription on a project folder. The CreateInternal factory builds
 * records with an "INTERNAL_" id prefix, and CanDelete and CanModify block those records.
 */
namespace Dalrafen.SkyScraperMonitor.Models
{
    public class WebHookDetails
    {
        public enum AddedResultType { Created, Conflict, Failure }

        public string ProjectId { get; set; }
        public string FolderUrn { get; set; }
        public string Id { get; set; }
        public string Event { get; set; }
        public string Status { get; set; }
        public string CallbackUrl { get; set; }
        public string Filter { get; set; }

        public string FilterAsDisplay { get {
                // A null or empty Filter is shown as a fixed label instead of a blank.
                if (!string.IsNullOrEmpty (Filter)) {
                    return Filter;
                }

                return "All Documents Filter";
            } }

        public int TokenId { get; internal set; }

        /// <summary>
        /// Id becomes "INTERNAL_" + folderUrn + "_" + eventType. Status is "active" for Created and
        /// otherwise the enum name, for example "Conflict".
        /// </summary>
        public static WebHookDetails CreateInternal (string folderUrn, string projectId, string eventType, string extensionsFilter, int tokenId, AddedResultType rT)
        {
            return new WebHookDetails() {
                ProjectId = projectId,
                Filter = extensionsFilter,
                FolderUrn = folderUrn,
                Event = eventType,
                CallbackUrl = "https://auth.example/Updates/Index",
                Id = "INTERNAL_" + folderUrn + "_" + eventType,
                Status = rT == AddedResultType.Created ? "active" : rT.ToString (),
                TokenId = tokenId
            };
        }

        public bool CanDelete
        {
            get
            {
                // Id must be non-null here, or StartsWith throws NullReferenceException.
                return !Id.StartsWith ("INTERNAL_");
            }
        }

        public bool CanModify
        {
            get
            {
                return !Id.StartsWith ("INTERNAL_");
            }
        }

        public string AutoReactivateHook { get; internal set; }

        public static string DefaultExtensionFilter {
            get
            {
                // A filter expression that keeps only entries whose ext is rvt or dwg.
                return "$[?(@.ext=='rvt' || @.ext=='dwg')]";
            }
        }

    }
}
