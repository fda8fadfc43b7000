/*
 * Request and response for checking a calculated parameter's formula; the response starts as valid
 * with an empty message unless something sets it otherwise.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Parameters
{
    public class ValidateCalculatedParameterRequest
    {
        public string Formula { get; set; }
    }

    public class ValidateCalculatedParameterResponse
    {
        public bool IsValid { get; set; } = true;
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
