/*
 * Entity for one space program requirement, keyed by ExternalId. It ties a room type, level,
 * department and functional area together with a room count and area.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgRequirement : ODataModel
    {
        [Key]
        public string ExternalId { get; set; }
        /// <summary>
        /// ReqId is a separate int and not the key.
        /// </summary>
        public int ReqId { get; set; }

        /// <summary>
        /// Each string key here pairs with the navigation below it and holds that entity's
        /// ExternalId; a null value leaves that link unset.
        /// </summary>
        [ForeignKey("RoomType")]
        public string RoomTypeId { get; set; }
        public SpaceProgRoomType RoomType { get; set; }

        [ForeignKey("ProgramLevel")]
        public string LevelId { get; set; }
        public SpaceProgLevel ProgramLevel { get; set; }

        [ForeignKey("Department")]
        public string DepartmentId { get; set; }
        public SpaceProgDepartment Department { get; set; }

        [ForeignKey("FunctionalArea")]
        public string FunctionalAreaId { get; set; }
        public SpaceProgFunctionalArea FunctionalArea { get; set; }
        public int NoRooms { get; set; }
        public decimal Area { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public SpaceProgRequirement()
        { }
    }
}
