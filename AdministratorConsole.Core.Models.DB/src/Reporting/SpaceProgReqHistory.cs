/*
 * Entity for a recorded snapshot of a space requirement, keyed by an integer Id. It stores room
 * type, department, level and functional area as text, along with the room count and areas.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgReqHistory : ODataModel
    {
        [Key]
        public int Id { get; set; }
        public DateTime DateRecorded { get; set; }
        /// <summary>
        /// A plain int with no foreign key; it defaults to 0 when unset.
        /// </summary>
        public int RequirementId { get; set; }
        public string RoomType { get; set; }
        public string Department { get; set; }
        public string Level { get; set; }
        public string FunctionalArea { get; set; }
        public int NumRooms { get; set; }
        public decimal RoomArea { get; set; }
        public decimal TotalArea { get; set; }

        public SpaceProgReqHistory()
        { }
    }
}
