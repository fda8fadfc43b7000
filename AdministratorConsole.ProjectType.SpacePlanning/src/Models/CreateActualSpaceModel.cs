/*
 * Input for creating an actual space. Every property except LevelId carries [Required], and
 * CADType is a CADTypeEnum rather than the string used by the read models.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class CreateActualSpaceModel
    {
        [Required]
        public string CADIdentifier { get; set; }
        [Required]
        public CADTypeEnum CADType { get; set; }
        [Required]
        public decimal ActualArea { get; set; }
        [Required]
        public string RequirementId { get; set; }
        [Required]
        public int ModelRefId { get; set; }
        [Required]
        public string UniqueId { get; set; }
        public string LevelId { get; set; }
    }
}
