/*
 * Two-string payload pairing a machine name with an app pool user id.
 */
namespace CentralServerWebServices.Models
{
    public class HealthCheckResponse
    {
        public string MachineName { get; set; }
        public string AppPoolUserId { get; set; }
    }
}
