namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    /// <summary>
    /// Row type for SpaceProgramActualSpaceFFEItem: an FFE item counted in a designed space.
    /// </summary>
    [Dapper.Contrib.Extensions.Table("SpaceProgramActualSpaceFFEItem")]
    public class ActualSpaceFFEItem : BaseEntity
    {
        public string ExternalId { get; set; }
        public int ActualSpaceId { get; set; }
        public int? FFERequirementId { get; set; }
        public string FFECode { get; set; }
        public int Quantity { get; set; }
        public string UserId { get; set; }
        public int ModelRefId { get; set; }
    }
}
