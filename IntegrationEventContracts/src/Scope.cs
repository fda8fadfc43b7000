/*
 * A webhook scope holding only an optional folder string, used by Hook.
 */
namespace IntegrationEventContracts
{
    public class Scope
    {
        public string? folder { get; set; }
    }
}
