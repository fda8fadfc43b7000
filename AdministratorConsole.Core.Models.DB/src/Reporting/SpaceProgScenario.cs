using System;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// Scenario of the space program (the project database's SpaceProgramScenario table), keyed
    /// by ExternalId.
    /// </summary>
    public class SpaceProgScenario : ODataModel
    {
        [Key]
        public string ExternalId { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string Description { get; set; }
    }
}
