/*
 * Plain request holder of three strings: tenant type, tenant identifier and callback identifier.
 */
namespace AdministratorConsole.Core.Services
{
    public class GenericTriggerRequest
    {
        public string TenantType { get; set; }

        public string TenantId { get; set; }

        public string CallBackId { get; set; }
    }
}
