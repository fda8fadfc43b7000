using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;
using System.Text;
using System.Diagnostics;


namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// This class is used to gather local network card information.
    /// </summary>
    public class NetworkCardHelper
    {
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This method returns the IP addresses of the local machine.
        /// </summary>
        /// <returns>Returns the IP addresses of the local machine as a comma delimited string.</returns>
        public static string GetLocalIP()
        {
            string result = string.Empty;
            // Only IPv4 addresses are kept; IPv6 entries from the host lookup are skipped, so a
            // host with no IPv4 address yields an empty string rather than null.
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            if (host != null && host.AddressList != null)
            {
                List<string> list = new List<string>();
                foreach(IPAddress address in host.AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                        list.Add(address.ToString());
                }
                if (list.Count > 0)
                    result = String.Join(",", list);
            }
            return result;
        }
        
        /// <summary>
        /// Method is used to get the local network VPN card information.
        /// </summary>
        /// <returns>Returns a NetworkCard object.</returns>
        public static NetworkCard GetVpnNetworkCard()
        {
            // The adapter is first found through WMI by its name and MAC, then matched here to a
            // live interface to get its IP, because the WMI query does not select an address.
            NetworkCard result = GetVpnCard();    //Find the VPN card.
            if (result != null)     //If we have a result...
            {
                foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
                {   //Loop through the card information.
                    // The VPN adapter must report as Ethernet or wireless and be up; a
                    // disconnected adapter is never returned even when WMI lists it.
                    if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                        netInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {   //We've found a network card that is ethernet or wlan.
                        if (netInterface.OperationalStatus == OperationalStatus.Up)
                        {   //We've found a network card that is up.
                            // PhysicalAddress.ToString gives hex digits with no separators, while
                            // WMI gives colon-separated pairs, so the colons are stripped before
                            // comparing, e.g. "00:FF:AB:12:34:56" becomes "00FFAB123456".
                            string address = netInterface.GetPhysicalAddress().ToString();
                            if (result.MacAddress.Replace(":", string.Empty) == address)
                            {   //We've found our network card.
                                foreach (UnicastIPAddressInformation unicastIPAddress in netInterface.GetIPProperties().UnicastAddresses)
                                {   //Loop through the IP Addresses for the card.
                                    // The first IPv4 unicast address wins; IPv6 addresses such as
                                    // link-local ones are passed over. The name check repeats the
                                    // prefix test done in GetVpnCard.
                                    if (System.Net.IPAddress.Parse(unicastIPAddress.Address.ToString()).AddressFamily == AddressFamily.InterNetwork && result.CardName.Trim().ToLower().StartsWith("tap-"))
                                    {
                                        result.IpAddress = unicastIPAddress.Address.ToString();    //We have a valid IP address.  Put it on the returning object.
                                        return result;   //We have our network card.
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null means either no adapter whose name starts with "tap-" exists or it has no IPv4
            // address while up.
            return null;    //Failed to find a network card.
        }

        /// <summary>
        /// Method is used to get the local network physical card information from the machine.
        /// </summary>
        /// <returns>Returns a NetworkCard object.</returns>
        public static NetworkCard GetPhysicalNetworkCard()
        {
            // The WMI list holds candidates filtered by device bus; each live interface is matched
            // against it by MAC, and interface enumeration order decides which card is returned
            // when several qualify.
            List<NetworkCard> cards = GetPhysicalCards();
            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {   //Loop through the card information.
                if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                    netInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {   //We've found a network card that is ethernet or wlan.
                    if (netInterface.OperationalStatus == OperationalStatus.Up)
                    {   //We've found a network card that is up.
                        foreach (NetworkCard physicalCard in cards)
                        {   //Loop through the physical cards available.
                            string address = netInterface.GetPhysicalAddress().ToString();
                            if (physicalCard.MacAddress.Replace(":", string.Empty) == address)
                            {   //We've found our network card.
                                foreach (UnicastIPAddressInformation unicastIPAddress in netInterface.GetIPProperties().UnicastAddresses)
                                {   //Loop through the IP Addresses for the card.
                                    // Adapters named with the "tap-" prefix are excluded so the
                                    // VPN adapter is never reported as the physical card.
                                    if (System.Net.IPAddress.Parse(unicastIPAddress.Address.ToString()).AddressFamily == AddressFamily.InterNetwork && !physicalCard.CardName.Trim().ToLower().StartsWith("tap-"))
                                    {
                                        // The IP is written onto the object from the WMI list,
                                        // which is then returned; only the first matching card and
                                        // address are used.
                                        physicalCard.IpAddress = unicastIPAddress.Address.ToString();    //We have a valid IP address.  Put it on the returning object.
                                        return physicalCard;    //We have our network card.
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;    //Failed to find a network card.
        }

        #region Methods
        /// <summary>
        /// Method is used to get the VPN card from the local machine.
        /// </summary>
        /// <returns>Returns the VPN network card, or null if none was found.</returns>
        private static NetworkCard GetVpnCard()
        {
            // Both NOT NULL filters keep the later ToString calls on MACAddress and PNPDeviceID
            // from hitting null values. Only the first adapter whose name starts with "tap-",
            // case-insensitively, is returned.
            ManagementObjectSearcher query = new ManagementObjectSearcher("Select Name, MACAddress, PNPDeviceID FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PNPDeviceID IS NOT NULL");
            foreach (ManagementObject result in query.Get())
            {   //Loop through the list returned.
                if (result["Name"].ToString().Trim().ToLower().StartsWith("tap-"))
                {   //We found the network card.
                    return new NetworkCard() 
                    {
                        CardName = result["Name"].ToString(),
                        MacAddress = result["MACAddress"].ToString()
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Method is used to get a list of physical cards.
        /// </summary>
        /// <returns>Returns a list of physical network cards.</returns>
        private static List<NetworkCard> GetPhysicalCards()
        {
            List<NetworkCard> cards = new List<NetworkCard>();
            ManagementObjectSearcher query = new ManagementObjectSearcher("Select Name, MACAddress, PNPDeviceID FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PNPDeviceID IS NOT NULL");
            foreach (ManagementObject result in query.Get())
            {   //Loop through the list returned.
                string device = result["PNPDeviceID"].ToString();
                // The device ID decides what counts as physical: PCI, SCSI and VMBUS bus IDs are
                // kept, and adapters on any other bus are dropped.
                if ((device.ToUpper().Contains("PCI_") || device.ToUpper().Contains("PCI\\")
                    || device.ToUpper().Contains("SCSI\\") || device.ToUpper().Contains("VMBUS")))
                {   //This is a local physical card and we want it.
                    NetworkCard card = new NetworkCard();
                    card.CardName = result["Name"].ToString();
                    card.MacAddress = result["MACAddress"].ToString();
                    cards.Add(card);
                }
            }
            return cards;
        }

        /// <summary>
        /// Returns the round-trip time in milliseconds as text, or an empty string when the send
        /// throws or the reply is anything other than Success.
        /// </summary>
        public static string Ping(string pingLocation)
        {
            _Log.Debug("Starting ping for " + pingLocation);
            Ping pinger = new Ping();
            PingOptions pingOptions = new PingOptions();
            // With DontFragment set and a 32-byte payload, the probe stays well under common MTUs,
            // so a fragmentation-needed reply is unlikely.
            pingOptions.DontFragment = true;

            // Create a buffer of 32 bytes of data to be transmitted.
            string pingParameters = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] data = Encoding.ASCII.GetBytes(pingParameters);
            PingReply reply;
            try
            {
                // Send the ping packet to the server.
                reply = pinger.Send(pingLocation, 120, data, pingOptions);
            }
            catch (Exception e)
            {
                _Log.Info("Ping errored while attempting to reach " + pingLocation , e);
                return "";
            }
            _Log.Debug("Ping complete!");

            // Check the reply.
            if (reply.Status != IPStatus.Success)
            {
               return "";
            }
            // Reached only on success, so this always logs Success.
            _Log.Info("Ping returned a status of " + reply.Status.ToString());
            return reply.RoundtripTime.ToString();
        }

        #endregion
        
    }
}
