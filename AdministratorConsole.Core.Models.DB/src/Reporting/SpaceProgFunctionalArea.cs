/*
 * Entity for one functional area, keyed by ExternalId, with a name and an active flag;
 * requirements reference it through FunctionalAreaId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgFunctionalArea : ODataModel
    {
        [Key]
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public SpaceProgFunctionalArea()
        { }
    }
}
