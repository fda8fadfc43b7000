/*
 * Flat row shapes for exporting the program: departments, levels, functional areas, room types and
 * requirements. Related records appear as strings instead of integer keys. For example,
 * RequirementExportModel carries Level, Department and Scenario as text, and DepartmentExportModel
 * names its parent by ParentExternalId.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models.Export
{
    /// <summary>The columns of the program workbook's sheets (one sheet per model).</summary>
    public class DepartmentExportModel
    {
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public bool HasTargetArea { get; set; }
        public decimal TargetArea { get; set; }
        public string DepartmentNumber { get; set; }
        public string FullDepartmentNumber { get; set; }
        public string ParentExternalId { get; set; }
    }

    public class LevelExportModel
    {
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public decimal NSF { get; set; }
        public string RevitLevel { get; set; }
        public decimal TotalArea { get; set; }
    }

    public class FunctionalAreaExportModel
    {
        public string ExternalId { get; set; }
        public string Name { get; set; }
    }

    public class RoomTypeExportModel
    {
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public decimal Area { get; set; }
        public int Occupancy { get; set; }
        /// <summary>
        /// Carries the room type code as text rather than the code row's id.
        /// </summary>
        public string RoomTypeCode { get; set; }
    }

    public class RequirementExportModel
    {
        public string ExternalId { get; set; }
        /// <summary>
        /// Nullable, so a requirement may be exported without a ReqId.
        /// </summary>
        public int? ReqId { get; set; }
        public string RoomType { get; set; }
        public int NoRooms { get; set; }
        public decimal Area { get; set; }
        public string Level { get; set; }
        public string FunctionalArea { get; set; }
        public string Department { get; set; }
        public string Scenario { get; set; }
    }
}
