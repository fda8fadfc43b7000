/*
 * Project id and name as strings, as received in a request.
 */
namespace CentralServerWebServices.Models {
    public class ProjectInfoRequest {
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
    }
}
