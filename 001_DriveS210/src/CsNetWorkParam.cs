/*
 * Lists the machine's network adapters that are up and are not loopback. For each one, it collects
 * the adapter's description, its physical address written as colon-separated hex pairs, and one
 * IPv4 address. GetNetworkInformation builds a new list on every call and holds no state between
 * calls. S210DAL uses the Name of the first entry to pick the PC interface for downloads.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace Drive_S210
{
    public class CsNetWorkParam
    {
        /// <summary>
        /// Describes one adapter. Name holds the interface description rather than its short name,
        /// and Ip is an IPv4 address or null.
        /// </summary>
        public struct Network
        {
            public string Name;
            public string Mac;
            public IPAddress Ip;
        }

        /// <summary>
        /// Entries follow the order that GetAllNetworkInterfaces returns. Adapters that are down or
        /// loopback are skipped, so the list may be empty.
        /// </summary>
        public List<Network> GetNetworkInformation()
        {
            List<Network> NetWorkInfo = new List<Network>();

            System.Net.NetworkInformation.NetworkInterface[] Interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface hInterface in Interfaces)
            {
                bool isUp = (hInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up);
                bool isloopback = (hInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback);
                if (isUp && !isloopback)
                {
                    Network temp = new Network();
                    temp.Name = hInterface.Description;


                    System.Net.NetworkInformation.IPInterfaceProperties IPInterface = hInterface.GetIPProperties();

                    // When an adapter has several IPv4 addresses, the last one listed is kept.
                    // When it has none, Ip stays null. IPv6 addresses are ignored.
                    foreach (System.Net.NetworkInformation.UnicastIPAddressInformation IP in IPInterface.UnicastAddresses)
                    {
                        if (IP.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            temp.Ip = IP.Address;
                        }
                    }


                    System.Net.NetworkInformation.PhysicalAddress pAddress = hInterface.GetPhysicalAddress();
                    // Puts a colon after every two hex characters, so "001B1C2D3E4F" becomes
                    // "00:1B:1C:2D:3E:4F:". The next line drops the trailing colon; an interface
                    // without a physical address gives an empty string.
                    string macAddress = Regex.Replace(pAddress.ToString(), ".{2}", "$0:");
                    temp.Mac = macAddress.TrimEnd(':');


                    NetWorkInfo.Add(temp);
                }
            }
            return NetWorkInfo;
        }
    }
}
