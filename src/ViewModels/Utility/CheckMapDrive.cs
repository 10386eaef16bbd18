using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace LanvaRen.ViewModels.Utility
{
    /// <summary>
    /// Connects to network paths and checks existing connections through the Windows networking
    /// functions of mpr.dll.
    /// </summary>
    public static class CheckMapDrive
    {
        #region Native declarations

        /// <summary>
        /// dwScope value of WNetOpenEnum that lists the connections currently open.
        /// </summary>
        private const int RESOURCE_CONNECTED = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NETRESOURCE
        {
            public int dwScope;
            public RESOURCETYPE dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE lpNetResource, string lpPassword, string lpUserName, int dwFlags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string lpName, int dwFlags, bool fForce);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetOpenEnum(int dwScope, RESOURCETYPE dwType, int dwUsage, IntPtr lpNetResource, out IntPtr lphEnum);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetEnumResource(IntPtr hEnum, ref int lpcCount, IntPtr lpBuffer, ref int lpBufferSize);

        [DllImport("mpr.dll")]
        private static extern int WNetCloseEnum(IntPtr hEnum);

        #endregion

        #region Connect

        /// <summary>
        /// Opens a connection without a local drive to unc (a server or a share path) with the
        /// given credentials. mode is handed to WNetAddConnection2 as its flags; the callers pass 1
        /// (CONNECT_UPDATE_PROFILE), which Windows does not apply to connections without a local
        /// drive, so the connection lasts for the session. Every failed attempt appends its Win32
        /// code as decimal text to errors, for Util.GetErrorByPriority to pick the message. A
        /// credential conflict with an open connection to the same server closes the connections
        /// to that server that have no local drive and tries once more.
        /// </summary>
        public static bool ConnectToUNCPath(string unc, string user, string pwd, IDComponent.Utility.Util util, ref List<string> errors, ref string newUncPath, int mode)
        {
            try
            {
                string remoteName = unc.Trim().TrimEnd('\\');
                NETRESOURCE resource = new NETRESOURCE
                {
                    dwType = RESOURCETYPE.RESOURCETYPE_DISK,
                    lpLocalName = null,
                    lpRemoteName = remoteName
                };
                util.Write_UITrace("CheckMapDrive.ConnectToUNCPath: connecting to " + remoteName);
                int result = WNetAddConnection2(resource, pwd, user, mode);
                if (result == (int)NetError.ERROR_SESSION_CREDENTIAL_CONFLICT)
                {
                    errors.Add(result.ToString());
                    util.Write_UITrace("CheckMapDrive.ConnectToUNCPath: credential conflict, closing the open connections to " + GetServer(remoteName));
                    CancelServerConnections(remoteName);
                    result = WNetAddConnection2(resource, pwd, user, mode);
                }
                if (result == (int)NetError.ERROR_SUCCESS)
                {
                    newUncPath = remoteName;
                    util.Write_UITrace("CheckMapDrive.ConnectToUNCPath: connected to " + remoteName);
                    return true;
                }
                errors.Add(result.ToString());
                util.Write_UITrace("CheckMapDrive.ConnectToUNCPath: could not connect to " + remoteName + ", error " + result);
                return false;
            }
            catch (Exception ex)
            {
                util.Write_UITrace("Error in CheckMapDrive.ConnectToUNCPath" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Cancelling by remote name ends only the connections without a local drive, so the
        /// user's mapped drives stay.
        /// </summary>
        private static void CancelServerConnections(string remoteName)
        {
            string server = GetServer(remoteName);
            WNetCancelConnection2(remoteName, 0, true);
            foreach (KeyValuePair<string, string> connection in GetConnections())
            {
                if (string.Equals(GetServer(connection.Value), server, StringComparison.OrdinalIgnoreCase))
                {
                    WNetCancelConnection2(connection.Value, 0, true);
                }
            }
        }

        #endregion

        #region Existing connections

        /// <summary>
        /// Whether a connection to the server of uncServer is already open, through a mapped drive
        /// or a connection without a drive. A non-empty drive (e.g. "Z:") limits the check to the
        /// connection of that drive.
        /// </summary>
        public static Task<bool> IsOpenNetworkMapDrive(string drive, GarviNix.Utility.Util util, string uncServer)
        {
            return Task.Run(() =>
            {
                try
                {
                    string server = GetServer(uncServer);
                    string localDrive = drive?.TrimEnd('\\') ?? string.Empty;
                    foreach (KeyValuePair<string, string> connection in GetConnections())
                    {
                        if (localDrive.Length > 0 && !string.Equals(connection.Key?.TrimEnd('\\'), localDrive, StringComparison.OrdinalIgnoreCase))
                            continue;
                        if (string.Equals(GetServer(connection.Value), server, StringComparison.OrdinalIgnoreCase))
                        {
                            util.Write_UITrace("CheckMapDrive.IsOpenNetworkMapDrive: open connection " + connection.Value + " to " + server);
                            return true;
                        }
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    util.Write_UITrace("Error in CheckMapDrive.IsOpenNetworkMapDrive" + ex.Message);
                    return false;
                }
            });
        }

        /// <summary>
        /// The open disk connections as (local drive or null, remote name) pairs.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetConnections()
        {
            List<KeyValuePair<string, string>> connections = new List<KeyValuePair<string, string>>();
            if (WNetOpenEnum(RESOURCE_CONNECTED, RESOURCETYPE.RESOURCETYPE_DISK, 0, IntPtr.Zero, out IntPtr handle) != (int)NetError.ERROR_SUCCESS)
                return connections;
            int bufferSize = 16384;
            IntPtr buffer = Marshal.AllocHGlobal(bufferSize);
            try
            {
                int entrySize = Marshal.SizeOf(typeof(NETRESOURCE));
                while (true)
                {
                    // -1 asks for as many entries as the buffer holds; any other code than
                    // success, such as ERROR_NO_MORE_ITEMS, ends the list.
                    int count = -1;
                    int size = bufferSize;
                    if (WNetEnumResource(handle, ref count, buffer, ref size) != (int)NetError.ERROR_SUCCESS)
                        break;
                    for (int i = 0; i < count; i++)
                    {
                        NETRESOURCE resource = (NETRESOURCE)Marshal.PtrToStructure(IntPtr.Add(buffer, i * entrySize), typeof(NETRESOURCE));
                        if (!string.IsNullOrEmpty(resource.lpRemoteName))
                            connections.Add(new KeyValuePair<string, string>(resource.lpLocalName, resource.lpRemoteName));
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                WNetCloseEnum(handle);
            }
            return connections;
        }

        /// <summary>
        /// "\\srv\share\dir" gives "\\srv".
        /// </summary>
        private static string GetServer(string path)
        {
            string host = (path ?? string.Empty).Trim().TrimStart('\\');
            if (host.Contains("\\"))
                host = host.Substring(0, host.IndexOf("\\"));
            return "\\\\" + host;
        }

        #endregion

        #region Folder check

        /// <summary>
        /// Whether path is an existing folder, answered within timeoutMs: a disconnected network
        /// path can block Directory.Exists far longer. On time-out the answer is
        /// (false, true).
        /// </summary>
        public static async Task<(bool exists, bool timedOut)> CheckDirectoryExistsAsync(string path, int timeoutMs)
        {
            Task<bool> existsTask = Task.Run(() => Directory.Exists(path));
            Task finished = await Task.WhenAny(existsTask, Task.Delay(timeoutMs));
            if (finished == existsTask)
                return (existsTask.Result, false);
            return (false, true);
        }

        #endregion
    }
}
