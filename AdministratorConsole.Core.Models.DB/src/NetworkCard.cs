namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// A network adapter of this machine: its name, IPv4 address and MAC address.
    /// </summary>
    public class NetworkCard
    {
        public string CardName { get; set; }

        public string IpAddress { get; set; }

        public string MacAddress { get; set; }
    }
}
