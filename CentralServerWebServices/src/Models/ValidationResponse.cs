/*
 * Validity flag with an accompanying message for a validation result.
 */
namespace CentralServerWebServices.Models
{
    public class ValidationResponse
    {
        public bool IsValid {get; set;}
        public string Message { get; set; }
    }
}
