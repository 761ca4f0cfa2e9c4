/*
 * Reads the local IPv4 ARP table through the Windows IP Helper API and turns each row with a
 * non-zero MAC into an ArpEntry. Each entry holds the dotted IP, a dash-separated hex MAC and the
 * IP without its last octet. fetchArpEntries calls GetIpNetTable twice, first to size a buffer and
 * then to fill it. It copies every row into a MIB_IPNETROW through the marshaller and frees the
 * buffer in a finally block whether or not a call throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;

namespace TiAssist.Core.Utils {

    public class ArpUtil {

        #region externals

       

        /// <summary>
        /// With a zero pointer it only writes the needed byte count into pdwSize; with a buffer it
        /// fills it with a row count followed by the rows, and passing false for bOrder leaves
        /// those rows unsorted.
        /// </summary>
        [DllImport("IpHlpApi.dll",
        EntryPoint = "GetIpNetTable")]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern int GetIpNetTable(IntPtr pIpNetTable,
            [MarshalAs(UnmanagedType.U4)] ref int pdwSize, bool bOrder);

        [DllImport("IpHlpApi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int FreeMibTable(IntPtr plpNetTable);



        #endregion
        /// <summary>
        /// Matches the eight mac0 to mac7 byte fields that hold the physical address inline in each
        /// row.
        /// </summary>
        private const int MAXLEN_PHYSADDR = 8;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_NO_DATA = 232;

    

        #region structs


        /// <summary>
        /// Sequential layout makes the field order the byte layout that PtrToStructure reads, so
        /// fields must not be reordered: 4+4+8+4+4 gives 24 bytes per row, the stride used when
        /// walking the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_IPNETROW
        {
            [MarshalAs(UnmanagedType.U4)]
            public int dwIndex;
            [MarshalAs(UnmanagedType.U4)]
            public int dwPhysAddrLen;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac0;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac1;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac2;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac3;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac4;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac5;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac6;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac7;
            [MarshalAs(UnmanagedType.U4)]
            public int dwAddr;
            [MarshalAs(UnmanagedType.U4)]
            public int dwType;
        }

        /// <summary>
        /// Built only from rows that passed the non-zero MAC check; the setters are internal, so
        /// code outside the assembly sees it as read-only.
        /// </summary>
        public class ArpEntry
        {
            public string MacAddress
            {
                get;
                internal set;
            }
            public string IpAddress
            {
                get;
                internal set;
            }
            public string SubNetIpAddress
            {
                get;
                internal set;
            }
            public ArpEntry(string ip, string mac)
            {
                this.MacAddress = mac;
                this.IpAddress = ip;
                this.SubNetIpAddress = ip.Substring(0, ip.LastIndexOf('.'));
            }

        }

        #endregion

        /// <summary>
        /// Queries the local system arp table for all available mac/ip address entries
        /// </summary>
        /// <returns>List of <see cref="ArpEntry"/>items containing each mac/ip address data</returns>
        public static List<ArpEntry> fetchArpEntries()
        {
            int bytesNeeded = 0;
            int retval = GetIpNetTable(System.IntPtr.Zero, ref bytesNeeded, false);

            // The first call passes a null buffer only to learn the required size; an empty table
            // answers "no data", any result other than "insufficient buffer" is an error.
            if (retval == ERROR_NO_DATA)
                return new List<ArpEntry>();
            if (retval != ERROR_INSUFFICIENT_BUFFER)
                throw new Win32Exception(retval);

            IntPtr buffer = IntPtr.Zero;

            try
            {
                buffer = Marshal.AllocCoTaskMem(bytesNeeded);

                // Call again using a pointer to the buffer
                retval = GetIpNetTable(buffer, ref bytesNeeded, false);
                // Any non-zero status, including a too-small buffer when the table grew between
                // the two calls, is thrown as a Win32Exception without a retry.
                if (retval != 0)
                    throw new Win32Exception(retval);


                int rowCount = Marshal.ReadInt32(buffer);
                // The first four bytes are the row count and rows start right after it, so row i
                // is read at buffer + 4 + i * 24; for example, the third row is at offset 52.
                IntPtr rowPointer = new IntPtr(buffer.ToInt64() + Marshal.SizeOf(typeof(int)));
                MIB_IPNETROW[] tmpTable = new MIB_IPNETROW[rowCount];
                for (int index = 0; index < rowCount; index++)
                {
                    tmpTable[index] = (MIB_IPNETROW)Marshal.PtrToStructure(
                                        new IntPtr(rowPointer.ToInt64() + (index * Marshal.SizeOf(typeof(MIB_IPNETROW)))),
                                        typeof(MIB_IPNETROW));
                }
                List<ArpEntry> arpTable = new List<ArpEntry>();
                for (int i = 0; i < rowCount; i++)
                {
                    var entry = tmpTable[i];
                    // BitConverter.GetBytes gives the int's bytes in machine order, which on a
                    // little-endian machine is the order they had in the buffer, so IPAddress
                    // receives the address bytes unchanged.
                    IPAddress ipAddress = new IPAddress(BitConverter.GetBytes(entry.dwAddr));
                    // Rows whose first six MAC bytes are all zero (incomplete entries) are skipped;
                    // bytes mac6 and mac7 are never read.
                    if (entry.mac0 != 0 || entry.mac1 != 0 || entry.mac2 != 0 || entry.mac3 != 0 || entry.mac4 != 0 || entry.mac5 != 0)
                    {
                        // Each of the six bytes becomes two upper-case hex digits joined by
                        // dashes, so bytes 10, 27, 0, 255, 1, 2 give 0A-1B-00-FF-01-02.
                        arpTable.Add(new ArpEntry(ipAddress.ToString(), entry.mac0.ToString("X2") + "-" + entry.mac1.ToString("X2") + "-" + entry.mac2.ToString("X2") + "-" + entry.mac3.ToString("X2") + "-" + entry.mac4.ToString("X2") + "-" + entry.mac5.ToString("X2")));
                    }
                }
                return arpTable;
            }
            finally
            {
                // Release the memory.
                Marshal.FreeCoTaskMem(buffer);
            }
        }

    }
}
