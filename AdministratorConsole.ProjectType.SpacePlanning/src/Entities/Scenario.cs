/*
 * Entity for SpaceProgramScenario rows, marked IImport. DataAnnotations validation rejects a
 * scenario with no Name. CreatedDate is non-nullable, so it stays DateTime.MinValue when unset.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramScenario")]
    public class Scenario : BaseEntity, IImport
    {
        public string ExternalId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Description { get; set; }
    }

}
