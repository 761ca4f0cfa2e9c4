/*
 * Looks up hosts in the local ARP table returned by ArpUtil.fetchArpEntries. Each lookup fetches
 * the table again, and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TiAssist.Core.Utils
{
    /// <summary>
    /// Finds hosts of the local ARP table by MAC prefix or by IP address.
    /// </summary>
    public static class IPMacMapper
    {
        public class IPAndMac
        {
            public string IP { get; internal set; }
            public string MAC { get; internal set; }
        }

        /// <summary>
        /// The prefix is compared ignoring case, so it must be written with the same separators as
        /// the ARP entries. An empty prefix matches every entry.
        /// </summary>
        public static List<IPAndMac> FindFromMacAddress(string macPrefix)
        {
            return ArpUtil.fetchArpEntries()
                .Where(entry => entry.MacAddress.StartsWith(macPrefix, StringComparison.OrdinalIgnoreCase))
                .Select(entry => new IPAndMac { IP = entry.IpAddress, MAC = entry.MacAddress })
                .ToList();
        }

        public static string FindMacFromIPAddress(string ip)
        {
            // The IP has to equal an entry's address string exactly, and the first matching entry
            // wins. If nothing matches, the result is null.
            return ArpUtil.fetchArpEntries().FirstOrDefault(entry => entry.IpAddress == ip)?.MacAddress;
        }
    }
}
