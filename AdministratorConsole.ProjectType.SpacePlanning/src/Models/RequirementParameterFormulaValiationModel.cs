/*
 * Flattened row joining a requirement's parameter value with the parameter's name, data type,
 * calculated flag and formula, keyed by integer requirement and parameter ids.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    /// <summary>
    /// Filtered room requirement parameter info for formula 
    /// validation
    /// </summary>
    public class RequirementParameterFormulaValiationModel
    {
        public int RoomRequirementId { get; set; }
        public int ParameterId { get; set; }
        public string ParameterValue { get; set; }

        public string Name { get; set; }
        public string DataType { get; set; }
        public bool IsCalculatedParameter { get; set; }
        public string Formula { get; set; }
    }
}
