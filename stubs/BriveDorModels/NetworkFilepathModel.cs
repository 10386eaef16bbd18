// Stand-in for the BriveDorModels library: shares of a network computer and the servers the user
// has validated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using GarviNix.AppResource;
using GarviNix.Utility;

namespace BriveDorModels.Backup
{
    /// <summary>
    /// Validated servers are kept in IBCOMMON\ValidatedServers.txt in the data folder, one
    /// "user&lt;TAB&gt;\\server" line each.
    /// </summary>
    public class NetworkFilepathModel
    {
        private const int MaxPreferredLength = -1;
        private const uint DiskShare = 0;
        private const uint ShareTypeMask = 0xFF;
        private const uint SpecialShare = 0x80000000;
        private readonly Util util;
        private readonly string commonFolder;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHARE_INFO_1
        {
            public string shi1_netname;
            public uint shi1_type;
            public string shi1_remark;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetShareEnum(string serverName, int level, out IntPtr buffer, int preferredMaxLength, out int entriesRead, out int totalEntries, ref int resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        public NetworkFilepathModel(string appDataPath, string exePath, string profileName)
        {
            util = new Util(appDataPath, exePath, profileName);
            commonFolder = appDataPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\";
        }

        /// <summary>
        /// The names of the disk shares of the server ("\\server"), hidden and special shares left
        /// out; empty when they cannot be listed.
        /// </summary>
        public List<string> EnumNetShares(string uncServer)
        {
            List<string> shares = new List<string>();
            IntPtr buffer = IntPtr.Zero;
            try
            {
                int resume = 0;
                int result = NetShareEnum(uncServer, 1, out buffer, MaxPreferredLength, out int entriesRead, out int totalEntries, ref resume);
                if (result != 0)
                {
                    util.Write_Trace("NetworkFilepathModel.EnumNetShares: " + uncServer + " error " + result);
                    return shares;
                }
                int size = Marshal.SizeOf(typeof(SHARE_INFO_1));
                for (int i = 0; i < entriesRead; i++)
                {
                    SHARE_INFO_1 share = (SHARE_INFO_1)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + (long)i * size), typeof(SHARE_INFO_1));
                    if ((share.shi1_type & ShareTypeMask) == DiskShare && (share.shi1_type & SpecialShare) == 0 && !share.shi1_netname.EndsWith("$"))
                    {
                        shares.Add(share.shi1_netname);
                    }
                }
            }
            catch (Exception ex)
            {
                util.Write_Trace("NetworkFilepathModel.EnumNetShares: " + uncServer + ": " + ex.Message);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    NetApiBufferFree(buffer);
                }
            }
            return shares;
        }

        /// <summary>
        /// True when the server is validated for the user: already listed, or having saved
        /// credentials in UNCIMDet.txt, in which case it is listed now. False otherwise.
        /// </summary>
        public bool AddToVaildatedServers(string userName, string uncServer)
        {
            string server = @"\\" + (uncServer ?? string.Empty).Trim().Trim('\\');
            string entry = userName + "\t" + server;
            string listFile = commonFolder + "ValidatedServers.txt";
            if (File.Exists(listFile) && File.ReadAllLines(listFile).Contains(entry, StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }
            if (server.Length <= 2 || !HasSavedCredentials(server))
            {
                return false;
            }
            File.AppendAllText(listFile, entry + Environment.NewLine);
            return true;
        }

        private bool HasSavedCredentials(string server)
        {
            string content = string.Empty;
            util.Read_File(commonFolder, "UNCIMDet.txt", ref content);
            foreach (string line in content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(l => l.Contains("unc")))
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(line)))
                {
                    reader.Read();
                    string host = (reader.GetAttribute("unc") ?? string.Empty).Trim().Trim('\\').Split('\\')[0];
                    if (string.Equals(@"\\" + host, server, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
