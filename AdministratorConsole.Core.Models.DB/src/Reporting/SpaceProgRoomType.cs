/*
 * Entity for one room type keyed by ExternalId, with name, code, area, gross factor and occupancy;
 * requirements point at it through RoomTypeId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgRoomType : ODataModel
    {
        [Key]
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public decimal Area { get; set; }
        public decimal GrossFactor { get; set; }
        public int Occupancy { get; set; }
        public string Code { get; set; }

        public SpaceProgRoomType()
        { }
    }
}
