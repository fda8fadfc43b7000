/*
 * Entity for SpaceProgramRequirement rows, marked IImport. It gives a room count and Area for one
 * RoomTypeId, with nullable scenario, level, functional area and department ids.
 */
using System;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramRequirement")]
    public class Requirement : BaseEntity, IImport
    {
        public string ExternalId { get; set; }
        /// <summary>
        /// Computed keeps ReqId out of Dapper.Contrib inserts and updates, so it is only ever read.
        /// </summary>
        [Dapper.Contrib.Extensions.Computed]
        public int? ReqId { get; set; }
        public int RoomTypeId { get; set; }
        public int? ScenarioId { get; set; }
        public int NoRooms { get; set; }
        public int? LevelId { get; set; }
        public decimal Area { get; set; }
        public int? FunctionalAreaId { get; set; }
        public int? DepartmentId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Name is never written. It holds data only when a query selects it.
        /// </summary>
        [Dapper.Contrib.Extensions.Write(false)]
        public string Name { get; set; }
    }
}
