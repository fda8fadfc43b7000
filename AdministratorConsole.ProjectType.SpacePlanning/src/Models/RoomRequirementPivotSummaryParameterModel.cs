/*
 * Name, data type and string value of one pivot summary parameter.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class RoomRequirementPivotSummaryParameterModel
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Value { get; set; }
    }
}
