/*
 * Holds a shared base address for the integration trigger service.
 */
namespace Telsavia.Tasks.IntegrationEvents
{
    internal class IntegrationEventConsts
    {
        internal static string baseUrl = "https://triggers.vendorhost.example";

    }
}
