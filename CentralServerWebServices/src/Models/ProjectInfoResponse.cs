/*
 * Project id and name as strings, as returned in a response.
 */
namespace CentralServerWebServices.Models {
    public class ProjectInfoResponse {
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
    }
}
