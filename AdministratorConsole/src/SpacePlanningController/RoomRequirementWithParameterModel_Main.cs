/*
 * Data shapes for a room requirement: its fixed fields and ids, its raw custom parameter text, and
 * a dictionary of parameter models keyed by string. Each parameter model has a data type, value,
 * range and an optional formula.
 */
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Models.SpacePlanningController
{
    public class RoomRequirementParameterModel_Main
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string DataType { get; set; }

        public string Value { get; set; }

        public string Range { get; set; }

        public bool IsCalculatedParameter { get; set; }

        public string Formula { get; set; }
    }

    public class RoomRequirementWithParameterModel_Main
    {
        public int Id { get; set; }
        public string ExternalId { get; set; }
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
        public string Name { get; set; }
        public string RawCustomParameters { get; set; }
        /// <summary>
        /// RawCustomParameters and CustomParameters are separate properties, and nothing here fills
        /// one from the other. CustomParameters has no default, so it is null until set.
        /// </summary>
        public Dictionary<string, RoomRequirementParameterModel_Main> CustomParameters { get; set; }
    }
}
