/*
 * Checks box discovery from an ARP table: a temporary file in the layout of a Linux ARP table is
 * named by IPHLPAPI_ARP_TABLE. FindDraveZaBoxes and FindMacFromIPAddress must pick only the
 * complete entries with the 00:25:f4 prefix.
 */
using System;
using System.IO;
using System.Linq;
using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class DiscoveryTests
    {
        [Fact]
        public void FindsTheBoxesOfTheArpTable()
        {
            // Read by the IpHlpApi stand-in on every call; incomplete and foreign entries are not boxes.
            var table = Path.GetTempFileName();
            // Rows .1 and .2 are complete boxes; .3 has another prefix, and .4 has flags 0x0 and
            // an all-zero MAC, so both must be left out.
            File.WriteAllText(table,
                "IP address       HW type     Flags       HW address            Mask     Device\n" +
                "127.0.0.1        0x1         0x2         00:25:f4:00:00:01     *        lo\n" +
                "127.0.0.2        0x1         0x2         00:25:f4:00:00:02     *        lo\n" +
                "127.0.0.3        0x1         0x2         3c:52:82:11:22:33     *        lo\n" +
                "127.0.0.4        0x1         0x0         00:00:00:00:00:00     *        lo\n");
            Environment.SetEnvironmentVariable("IPHLPAPI_ARP_TABLE", table);
            try
            {
                // Sorted by address so the assertions do not depend on the order of the table.
                var boxes = VelrilinResolver.FindDraveZaBoxes(null).OrderBy(box => box.IpAddress).ToList();

                Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, boxes.Select(box => box.IpAddress));
                // MACs come back upper-case and dash-separated.
                Assert.Equal(new[] { "00-25-F4-00-00-01", "00-25-F4-00-00-02" }, boxes.Select(box => box.MacAddress));
                // Main version 1 for .1 and 2 for .2, the same pairing LoginTests uses.
                Assert.Equal(new[] { 1, 2 }, boxes.Select(box => box.MainVersion));
                Assert.Equal("00-25-F4-00-00-02", IPMacMapper.FindMacFromIPAddress("127.0.0.2"));
                Assert.Null(IPMacMapper.FindMacFromIPAddress("127.0.0.9"));
            }
            finally
            {
                // Done in finally so a failed assertion still clears the variable and removes the
                // file before other tests run.
                Environment.SetEnvironmentVariable("IPHLPAPI_ARP_TABLE", null);
                File.Delete(table);
            }
        }
    }
}
