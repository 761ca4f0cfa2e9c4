using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace TiAssist.Core.Utils
{
    /// <summary>
    /// Network checks and downloads of the service tool.
    /// </summary>
    public static class NetworkUtils
    {
        private const ushort DNS_TYPE_SRV = 33;
        private const ushort DNS_TYPE_DS = 43;
        private const ushort DNS_TYPE_OPT = 41;

        /// <summary>
        /// Downloads a file (TSL, CRL) from an absolute URL.
        /// </summary>
        public static byte[] Download(string uri)
        {
            using (var client = new WebClient())
            {
                return client.DownloadData(uri);
            }
        }

        /// <summary>
        /// The current time (UTC) of the SNTP server named by the resource NtpServer.
        /// </summary>
        public static DateTime GetNetworkTime()
        {
            var ntpData = new byte[48];
            // Leap indicator 0, version 3, mode 3 (client)
            ntpData[0] = 0x1B;

            using (var client = new UdpClient())
            {
                client.Client.ReceiveTimeout = 3000;
                client.Connect(ResourceUtil.Get("NtpServer"), 123);
                client.Send(ntpData, ntpData.Length);
                var remote = new IPEndPoint(IPAddress.Any, 0);
                ntpData = client.Receive(ref remote);
            }

            // Transmit timestamp: seconds and fraction since 1900, big endian, at offset 40
            ulong seconds = ReadUInt32(ntpData, 40);
            ulong fraction = ReadUInt32(ntpData, 44);
            var milliseconds = seconds * 1000 + fraction * 1000 / 0x100000000UL;
            return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds);
        }

        public static bool ping(string host)
        {
            try
            {
                using (var ping = new Ping())
                {
                    return ping.Send(host, 1000).Status == IPStatus.Success;
                }
            }
            catch (Exception ex)
            {
                ex.Handle("ping");
                return false;
            }
        }

        /// <summary>
        /// True when more than the threshold share of the SRV records resolve; a port of -1
        /// accepts any port.
        /// </summary>
        public static bool CheckDnsRecords(Dictionary<string, int> records, double threshold)
        {
            int found = 0;
            foreach (var record in records)
            {
                var answers = Query(record.Key, DNS_TYPE_SRV, false);
                var ports = answers.Item2.Where(answer => answer.Item1 == DNS_TYPE_SRV && answer.Item2.Length >= 6).Select(answer => (int)ReadUInt16(answer.Item2, 4));
                if (record.Value == -1 ? ports.Any() : ports.Contains(record.Value))
                {
                    found++;
                }
            }
            return records.Count > 0 && (double)found / records.Count > threshold;
        }

        /// <summary>
        /// True when the DNS server validates DNSSEC: the AD flag is set on a query with the DO bit.
        /// </summary>
        public static bool CheckDnsSec()
        {
            var answer = Query(".", DNS_TYPE_DS, true);
            return (answer.Item1 & 0x0020) != 0;
        }

        /// <summary>
        /// Whether the adapter holding the given local address gets its address by DHCP.
        /// </summary>
        public static bool CheckDHCP(string localIp)
        {
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                var properties = adapter.GetIPProperties();
                if (properties.UnicastAddresses.Any(address => address.Address.ToString() == localIp))
                {
                    return properties.GetIPv4Properties().IsDhcpEnabled;
                }
            }
            return false;
        }

        /// <summary>
        /// True when no host answers on the address.
        /// </summary>
        public static bool CheckIpNotInUse(string ip)
        {
            return !ping(ip);
        }

        public static bool IsFallbackIP(string ip)
        {
            return ip == ResourceUtil.GetExp(() => TiAssistCore.FallbackIpAddress);
        }

        /// <summary>
        /// True for addresses of the private ranges 10/8, 172.16/12 and 192.168/16.
        /// </summary>
        public static bool IsInternal(string ip)
        {
            IPAddress address;
            if (!IPAddress.TryParse(ip, out address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }
            var bytes = address.GetAddressBytes();
            return bytes[0] == 10
                || (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31)
                || (bytes[0] == 192 && bytes[1] == 168);
        }

        public static void RemoveFallbackNetworkAddress(string adapterName, string ip)
        {
            var startInfo = new ProcessStartInfo("netsh", string.Format("interface ipv4 delete address name=\"{0}\" address={1}", adapterName, ip))
            {
                Verb = "runas",
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Dotted IPv4 address of four decimal parts from 0 to 255.
        /// </summary>
        public static bool ValidateIPv4(string ip)
        {
            if (string.IsNullOrWhiteSpace(ip))
            {
                return false;
            }
            var parts = ip.Split('.');
            byte part;
            return parts.Length == 4 && parts.All(p => p.Length > 0 && p.Length <= 3 && p.All(char.IsDigit) && byte.TryParse(p, out part));
        }

        /// <summary>
        /// Sends one DNS query over UDP to GoogleDnsIp:GoogleDnsPort; gives the header flags and
        /// the answers as (type, data).
        /// </summary>
        private static Tuple<int, List<Tuple<ushort, byte[]>>> Query(string name, ushort type, bool dnssecOk)
        {
            var id = (ushort)new Random().Next(ushort.MaxValue);
            var query = new List<byte> { (byte)(id >> 8), (byte)id, 0x01, 0x00, 0, 1, 0, 0, 0, 0, 0, (byte)(dnssecOk ? 1 : 0) };
            foreach (var label in name.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                query.Add((byte)label.Length);
                query.AddRange(Encoding.ASCII.GetBytes(label));
            }
            query.AddRange(new byte[] { 0, (byte)(type >> 8), (byte)type, 0, 1 });
            if (dnssecOk)
            {
                // OPT record: root name, type OPT, UDP size 4096, DO bit
                query.AddRange(new byte[] { 0, 0, (byte)DNS_TYPE_OPT, 0x10, 0x00, 0, 0, 0x80, 0, 0, 0 });
            }

            byte[] response;
            using (var client = new UdpClient())
            {
                client.Client.ReceiveTimeout = 3000;
                client.Connect(ResourceUtil.GetExp(() => TiAssistCore.GoogleDnsIp), int.Parse(ResourceUtil.GetExp(() => TiAssistCore.GoogleDnsPort)));
                client.Send(query.ToArray(), query.Count);
                var remote = new IPEndPoint(IPAddress.Any, 0);
                response = client.Receive(ref remote);
            }

            int flags = ReadUInt16(response, 2);
            int questions = ReadUInt16(response, 4);
            int answerCount = ReadUInt16(response, 6);
            int offset = 12;
            for (int i = 0; i < questions; i++)
            {
                offset = SkipName(response, offset) + 4;
            }
            var answers = new List<Tuple<ushort, byte[]>>();
            for (int i = 0; i < answerCount; i++)
            {
                offset = SkipName(response, offset);
                var answerType = ReadUInt16(response, offset);
                var length = ReadUInt16(response, offset + 8);
                var data = new byte[length];
                Array.Copy(response, offset + 10, data, 0, length);
                answers.Add(Tuple.Create(answerType, data));
                offset += 10 + length;
            }
            return Tuple.Create(flags, answers);
        }

        private static int SkipName(byte[] data, int offset)
        {
            while (data[offset] != 0)
            {
                // A compression pointer ends the name
                if ((data[offset] & 0xC0) == 0xC0)
                {
                    return offset + 2;
                }
                offset += data[offset] + 1;
            }
            return offset + 1;
        }

        private static ushort ReadUInt16(byte[] data, int offset)
        {
            return (ushort)(data[offset] << 8 | data[offset + 1]);
        }

        private static uint ReadUInt32(byte[] data, int offset)
        {
            return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }
    }
}
