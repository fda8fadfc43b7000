/*
 * Entity for SpaceProgramAdjacencyRule rows. The Required attributes take effect only when
 * DataAnnotations validation runs on the object, and each failure reports the message given in its
 * attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramAdjacencyRule")]
    public class AdjacencyRule : BaseEntity
    {
        public string ExternalId { get; set; }
        public string DepartmentId { get; set; }
        [Required(ErrorMessage = "Room Type 1 is required")]
        public string RoomType1Id { get; set; }
        [Required(ErrorMessage = "Room Type 2 is required")]
        public string RoomType2Id { get; set; }
        [Required(ErrorMessage = "Adjacency Type is required")]
        public string AdjacencyType { get; set; }
        [Required(ErrorMessage = "Requirement Type 1 is required")]
        public string RequirementType { get; set; }
        /// <summary>
        /// Distance is a non-nullable decimal, so it defaults to 0 when not supplied.
        /// </summary>
        public decimal Distance { get; set; }
    }
}
