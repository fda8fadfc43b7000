/*
 * A two-way comparison choice: Equal (0) or NotEqual (1).
 */
namespace IntegrationEventContracts.Request
{
    public enum Operator
    {
        Equal,
        NotEqual
    }
}
