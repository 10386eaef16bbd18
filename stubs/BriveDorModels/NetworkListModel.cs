// Stand-in for the BriveDorModels library: the computers of the local network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using GarviNix.Utility;

namespace BriveDorModels.DiskImage
{
    public class NetworkListModel
    {
        private const int MaxPreferredLength = -1;
        private const uint WorkstationsAndServers = 0x00000001 | 0x00000002;
        private readonly Util util;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVER_INFO_100
        {
            public int sv100_platform_id;
            public string sv100_name;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetServerEnum(string serverName, int level, out IntPtr buffer, int preferredMaxLength, out int entriesRead, out int totalEntries, uint serverType, string domain, IntPtr resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        public NetworkListModel(Util util)
        {
            this.util = util;
        }

        /// <summary>
        /// The names (without "\\") of the workstations and servers that the network browser
        /// lists, sorted; empty when they cannot be listed. Each read enumerates again.
        /// </summary>
        public Task<List<string>> allNetworkdrivers
        {
            get { return Task.Run(() => EnumerateComputers()); }
        }

        private List<string> EnumerateComputers()
        {
            List<string> names = new List<string>();
            IntPtr buffer = IntPtr.Zero;
            try
            {
                int result = NetServerEnum(null, 100, out buffer, MaxPreferredLength, out int entriesRead, out int totalEntries, WorkstationsAndServers, null, IntPtr.Zero);
                if (result != 0)
                {
                    util.Write_Trace("NetworkListModel: network computers could not be listed, error " + result);
                    return names;
                }
                int size = Marshal.SizeOf(typeof(SERVER_INFO_100));
                for (int i = 0; i < entriesRead; i++)
                {
                    SERVER_INFO_100 info = (SERVER_INFO_100)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + (long)i * size), typeof(SERVER_INFO_100));
                    names.Add(info.sv100_name);
                }
            }
            catch (Exception ex)
            {
                util.Write_Trace("NetworkListModel: network computers could not be listed: " + ex.Message);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    NetApiBufferFree(buffer);
                }
            }
            return names.Where(n => !string.IsNullOrEmpty(n)).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
