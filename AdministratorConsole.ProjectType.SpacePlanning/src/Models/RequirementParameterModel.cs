using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    /// <summary>
    /// Both fields are required. Value still accepts an empty string, so only a null or missing
    /// Value fails.
    /// </summary>
    public class RequirementParameterModel
    {
        /// <summary>
        /// A valid RoomRequirementParameter external id
        /// </summary> 
        [Required(ErrorMessage = "ExternalId is required")]
        public string ExternalId { get; set; }

        /// <summary>
        /// The value of the parameter
        /// </summary> 
        /// <remarks>
        /// Allow empty strings to erase the value
        /// </remarks>
        [Required(AllowEmptyStrings = true, ErrorMessage = "Value is required")]
        public string Value { get; set; }
    }
}
