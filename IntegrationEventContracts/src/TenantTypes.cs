/*
 * The tenant kinds used by triggers and requests: OnPremise (0) or Cloud (1).
 */
namespace IntegrationEventContracts
{
    public enum TenantTypes
    {
        OnPremise,
        Cloud
    }
}
