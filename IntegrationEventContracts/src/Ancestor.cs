/*
 * A data shape with optional urn and name strings.
 */
namespace IntegrationEventContracts
{
    public class Ancestor
    {
        public string? urn { get; set; }
        public string? name { get; set; }
    }
}
