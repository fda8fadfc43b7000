/*
 * Holds only an optional id string, which may be null.
 */
namespace IntegrationEventContracts
{
    public class User_Info
    {
        public string? id { get; set; }
    }
}
