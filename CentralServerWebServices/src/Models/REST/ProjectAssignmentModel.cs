
namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// A member (user or user group) and the role to give it on a project.
    /// </summary>
    public class ProjectAssignmentModel
    {
        public string MemberId { get; set; }
        public ProjectMemberRole ProjectRole { get; set; }
    }
}
