/*
 * Entity for one program department keyed by ExternalId, with a name, code, colour, target area
 * and two flags. SpaceProgRequirement points at it through DepartmentId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgDepartment : ODataModel
    {
        [Key]
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public decimal TargetArea { get; set; }
        public string Color { get; set; }
        public bool IsActive { get; set; }
        public bool HasTargetArea { get; set; }
        public string Code { get; set; }

        public SpaceProgDepartment()
        { }
    }
}
