namespace AdministratorConsole.ProjectType.SpacePlanning.Models.FFEActuals
{
    /// <summary>
    /// An actual space FFE item with its space and requirement given by ExternalId.
    /// </summary>
    public class ActualSpaceFFEItemRequestModel
    {
        public int Id { get; set; }
        public string ExternalId { get; set; }
        public string ActualSpaceId { get; set; }
        public string FFERequirementId { get; set; }
        public string FFECode { get; set; }
        public int Quantity { get; set; }
        public string UserId { get; set; }
        public int ModelRefId { get; set; }
    }
}
