/*
 * Entity for a recorded snapshot of an actual space area, keyed by an integer Id and storing room
 * type, department, level and functional area as text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgActualHistory : ODataModel
    {
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// Non-nullable, so a row built without a date holds DateTime.MinValue.
        /// </summary>
        public DateTime DateRecorded { get; set; }
        public string CADIdentifier { get; set; }
        public int ReqId { get; set; }
        public string RoomType { get; set; }
        public string Department { get; set; }
        public string Level { get; set; }
        public string FunctionalArea { get; set; }
        public decimal ActualArea { get; set; }

        public SpaceProgActualHistory()
        { }
    }
}
