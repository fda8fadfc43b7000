/*
 * Entity for one FFE item required in a room type, keyed by ExternalId, with the required
 * quantity, catalogue fields and two modelled flags.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgFFERequirement : ODataModel
    {
        [Key]
        public string ExternalId { get; set; }
        /// <summary>
        /// A plain string with no ForeignKey, so it is not linked to SpaceProgRoomType here.
        /// </summary>
        public string RoomTypeId { get; set; }
        public string FFECode { get; set; }
        public int RequiredQuantity { get; set; }
        public bool RequirementModeled { get; set; }
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string ItemCode { get; set; }
        public string Name { get; set; }
        public bool CatalogModeled { get; set; }

        public SpaceProgFFERequirement()
        { }
    }
}
