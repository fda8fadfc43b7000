
namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// The member (user or user group) to remove from a project.
    /// </summary>
    public class RemoveMemberRequest
    {
        public string ExternalMemberId { get; set; }
    }
}
