/*
 * Read shape of an actual space: string ids for the space, its requirement and its level, an
 * integer ModelRefId, and a decimal ActualArea.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class ActualSpaceModel
    {
        public string ExternalId { get; set; }
        public string CADIdentifier { get; set; }
        public string CADType { get; set; }
        public decimal ActualArea { get; set; }
        public string RequirementId { get; set; }
        public string LevelId { get; set; }
        public int ModelRefId { get; set; }
        public string UniqueId { get; set; }
    }
}
