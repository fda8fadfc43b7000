/*
 * Entity for one program level keyed by ExternalId, with ordinal, total and net areas, and the
 * name of a Revit level as text. Requirements reference it through LevelId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgLevel : ODataModel
    {
        [Key]
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public int Ordinal { get; set; }
        public decimal TotalArea { get; set; }
        public decimal NetSquareFeet { get; set; }
        public string RevitLevel { get; set; }

        public SpaceProgLevel()
        { }
    }
}
