/*
 * Entity for one space, keyed by string UniqueId, with an optional Phase link. It stores room
 * number and name, type and condition codes with their names, and area, perimeter and volume.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class Space : ODataModel
    {
        [Key]
        public string UniqueId { get; set; }
        /// <summary>
        /// ModelRefId and LevelId carry no ForeignKey and no navigation, so nothing here links them
        /// to other entities.
        /// </summary>
        public int? ModelRefId { get; set; }
        public string LevelId { get; set; }
        public long? Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string ElementGuid { get; set; }
        public string RoomNumber { get; set; }
        public string RoomName { get; set; }
        public int? Plenum { get; set; }
        public int? Occupiable { get; set; }
        /// <summary>
        /// Each code and its name are separate columns, and nothing here keeps them consistent.
        /// </summary>
        public int? SpaceType { get; set; }
        public string SpaceTypeName { get; set; }
        public int? ConditionType { get; set; }
        public string ConditionTypeName { get; set; }

        [ForeignKey("Phase")]
        public string PhaseId { get; set; }
        public Phase Phase { get; set; }
        public double? Area { get; set; }
        public double? Perimeter { get; set; }
        public double? Volume { get; set; }

        public Space()
        { }
    }
}
