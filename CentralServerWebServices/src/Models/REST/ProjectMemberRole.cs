namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// The role a member gets on a project; a plain member has none of the extra roles.
    /// </summary>
    public enum ProjectMemberRole
    {
        member,
        admin,
        taskcoordinator,
        @readonly
    }
}
