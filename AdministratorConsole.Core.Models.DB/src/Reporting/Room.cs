/*
 * Entity for one room, keyed by string UniqueId, with a required link to its RevitModel and an
 * optional link to a Phase. It stores names, numbers, finishes and occupancy, plus area, perimeter
 * and volume figures.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class Room : ODataModel
    {
        [Key]
        public string UniqueId { get; set; }

        /// <summary>
        /// Non-nullable, so every room must point at a RevitModel Id; an unset value is 0.
        /// </summary>
        [ForeignKey("RevitModel")]
        public int ModelRefId { get; set; }

        public RevitModel RevitModel { get; set; }

        public long? Id { get; set; }
        public string ElementGuid { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }

        [ForeignKey("Phase")]
        public string PhaseId { get; set; }
        public Phase Phase { get; set; }
        /// <summary>
        /// A plain string with no ForeignKey, unlike PhaseId, so it is not linked to a level entity
        /// here.
        /// </summary>
        public string LevelId { get; set; }
        public string Department { get; set; }
        public string Comments { get; set; }
        public double? Area { get; set; }
        public double? Perimeter { get; set; }
        public double? Volume { get; set; }
        public string BaseFinish { get; set; }
        public string CeilingFinish { get; set; }
        public string WallFinish { get; set; }
        public string FloorFinish { get; set; }
        public string Occupancy { get; set; }
        public string Occupant { get; set; }

        public Room()
        { }
    }
}
