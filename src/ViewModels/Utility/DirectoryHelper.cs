/*
 * Provides two Windows file utilities. RemoveNetworkPath drops a network path from the semicolon
 * list in UncPath.txt and removes the mappings in UNCIMDet.txt whose unc equals that path's share
 * root, rewriting both files under the app-data folder named by the IBCOMMON resource.
 * GetDirectoryContent lists one directory through the Win32 find API: it runs the first call on a
 * worker task with a timeout while pumping UI messages, then splits the entries into folder and
 * file dictionaries keyed by name. It closes the handles it opens through the FindClose declared
 * here.
 */
using IDComponent.AppResource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using IDComponent.Utility;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Xml;

namespace LanvaRen.ViewModels.Utility
{
    public class DirectoryHelper
    {
        /// <summary>
        /// -1 is the failed-handle value of the Win32 find functions. GetDirectoryContent compares
        /// against it to decide whether a handle needs FindClose.
        /// </summary>
        private static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [DllImport("kernel32.dll", EntryPoint = "FindFirstFileW", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr FindFirstFileW(string lpFileName, out WIN32_FIND_DATAW lpFindFileData);

        [DllImport("kernel32.dll", EntryPoint = "FindNextFile", CharSet = CharSet.Unicode)]
        public static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATAW lpFindFileData);

        [DllImport("kernel32.dll", EntryPoint = "FindClose")]
        public static extern bool FindClose(IntPtr hFindFile);

        /// <summary>
        /// Sequential layout with Unicode strings matches the native find-data record for
        /// marshaling. The field order and the fixed 260 and 14 character buffers must stay as they
        /// are.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FIND_DATAW
        {
            public FileAttributes dwFileAttributes;
            internal System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public int nFileSizeHigh;
            public int nFileSizeLow;
            public int dwReserved0;
            public int dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        #region Remove network storage
        /// <summary>
        /// Reads, deletes and rewrites UncPath.txt, then does the same for UNCIMDet.txt. Any
        /// exception is written to the UI trace and skips the remaining steps.
        /// </summary>
        public static void RemoveNetworkPath(string fullPath)
        {
            Util _Util = new Util(Util.GetAppDataPath(), AppDomain.CurrentDomain.BaseDirectory, Util.GetCurrentProfilename());

            try
            {
                string allData = string.Empty, allUtrPath = string.Empty;
                string ibcommon = ResourceDictionary.Resources.GetResource("IBCOMMON");

                _Util.Read_File(Util.GetAppDataPath() + ibcommon + @"\", "UncPath.txt", ref allData);
                Util.DeleteFileEx(Util.GetAppDataPath() + ibcommon + @"\UncPath.txt");

                // Splits on ';' with empty entries dropped, and removes only the first
                // case-insensitive match. For example, the list p1;P1;p2 with fullPath p1 is
                // written back as P1;p2.
                var strArr = new List<string>(allData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));

                if (strArr.Contains(fullPath, StringComparer.OrdinalIgnoreCase))
                {
                    strArr.RemoveAt(strArr.FindIndex(s => string.Equals(s, fullPath, StringComparison.OrdinalIgnoreCase)));
                }

                _Util.WriteFile_Append(_Util.APPDATA_PATH + ibcommon + @"\", "UncPath.txt", string.Join(";", strArr), Encoding.Unicode, false);

                var UNCIMDetFileOldPath = _Util.APPDATA_PATH + ibcommon + @"\" + "UNCIMDet.txt";

                _Util.Read_File(_Util.APPDATA_PATH + ibcommon + @"\", "UNCIMDet.txt", ref allUtrPath);

                // Each non-empty line is one entry; lines without "drive" are not carried into the
                // new file.
                string[] arr = allUtrPath.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                //Remove old unc path 
                string[] pathLevel = fullPath.Trim('\\').Split('\\');
                // Builds the share root "\\server\share" from the first two segments, e.g.
                // "\\srv\data\sub" gives "\\srv\data"; a path with one segment throws here and
                // lands in the catch after UncPath.txt was rewritten; UNCIMDet.txt is deleted only
                // just before it is written again, so its entries stay.
                string unc1stLocation = string.Concat(@"\\", pathLevel[0], @"\", pathLevel[1]);

                string pathERemoved = string.Empty;

                foreach (string v in arr)
                {
                    if (v.Contains("drive"))
                    {
                        // Read() moves onto the line's single element so that GetAttribute can see
                        // its attributes. A line that is not well-formed XML throws here and ends
                        // in the catch before UNCIMDet.txt is touched.
                        XmlReader reader = XmlReader.Create(new StringReader(v));
                        reader.Read();
                        string unc = reader.GetAttribute("unc")?.Trim();
                        // The comparison is exact and case-sensitive, unlike the UncPath.txt
                        // removal. For example, an entry with unc \\SRV\data is kept when the root
                        // is \\srv\data.
                        if (unc != unc1stLocation)
                        {
                            // Rebuilds every kept entry with escaped attribute values and resets
                            // currentuse to 0; a missing attribute is written back empty.
                            string strLine = "<item drive=\"" + EscapeAttribute(reader.GetAttribute("drive")?.Trim()) + "\" unc=\"" + EscapeAttribute(reader.GetAttribute("unc")?.Trim()) + "\" username=\"" + EscapeAttribute(reader.GetAttribute("username")?.Trim()) + "\" password=\"" + EscapeAttribute(reader.GetAttribute("password")?.Trim()) + "\" currentuse=\"0\"/>";
                            // Each kept entry is prefixed with a newline, so the rewritten file
                            // starts with an empty line; the split on reading drops it again.
                            pathERemoved += Environment.NewLine + strLine;
                        }
                    }
                }
                Util.DeleteFileEx(UNCIMDetFileOldPath);
                _Util.WriteFile_Append(_Util.APPDATA_PATH + ibcommon + @"\", "UNCIMDet.txt", pathERemoved, Encoding.Unicode, false);
            }
            catch (Exception ex)
            {
                _Util.Write_UITrace("Error in RemoveNetworkPath()" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// SecurityElement.Escape replaces &amp;, &lt;, &gt;, " and ' with XML entities so that an
        /// attribute value cannot break the rebuilt element. A null value comes back as null.
        /// </summary>
        internal static string EscapeAttribute(string value)
        {
            return System.Security.SecurityElement.Escape(value);
        }

        #endregion

        /// <summary>
        /// Returns true only when FindFirstFile gave a valid handle in time and the enumeration
        /// finished. It returns false on timeout, on an invalid handle (such as a missing or
        /// inaccessible path), or on any other exception inside the try. A requested cancellation
        /// throws OperationCanceledException after any open handle is closed.
        /// </summary>
        public static bool GetDirectoryContent(string path, CancellationTokenSource cancellationTokenSource, out Dictionary<string, string> folders, out Dictionary<string, string> files)
        {
            UtilDeclare.WIN32_FIND_DATA findData = new UtilDeclare.WIN32_FIND_DATA();
            IntPtr findHandle = INVALID_HANDLE_VALUE;
            folders = new Dictionary<string, string>();
            files = new Dictionary<string, string>();
            string localFilePath = path;
            // The wait below stops after 3 seconds.
            int timeoutMs = 3000;

            if (!localFilePath.EndsWith("\\"))
            {
                localFilePath += "\\";
            }

            // Builds the search pattern. For example, C:\Data becomes C:\Data\*.* followed by a
            // NUL character.
            localFilePath += "*.*" + "\0";

            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // Because the token is passed here, a cancellation requested before the task
                // starts keeps the task from running at all.
                Task task = Task.Run(() =>
                {
                    // Longer paths get the \\?\ prefix to pass the classic path length limit, a
                    // network path \\?\UNC\ in place of its leading \\; the prefix does not apply
                    // to relative paths.
                    if (localFilePath.Length > 240)
                    {
                        findHandle = UtilDeclare.FindFirstFile(localFilePath.StartsWith(@"\\") ? @"\\?\UNC\" + localFilePath.Substring(2) : @"\\?\" + localFilePath, ref findData);
                    }
                    else
                    {
                        findHandle = UtilDeclare.FindFirstFile(localFilePath, ref findData);
                    }
                }, cancellationTokenSource.Token);

                // Pumps Windows Forms messages while FindFirstFile runs so the UI stays
                // responsive; on timeout the task keeps running, so false is returned and the
                // handle it opens later is closed when it ends.
                while (!task.IsCompleted && sw.ElapsedMilliseconds < timeoutMs)
                {
                    System.Windows.Forms.Application.DoEvents();

                    if (cancellationTokenSource.Token.IsCancellationRequested)
                    {
                        // Throws straight out of the wait. The OperationCanceledException catch
                        // then closes a handle the task may already have set, and rethrows.
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    }
                }

                sw.Stop();
                if (!task.IsCompleted)
                {
                    task.ContinueWith(t => { if (findHandle != INVALID_HANDLE_VALUE) FindClose(findHandle); });
                    return false;
                }

                if (findHandle != INVALID_HANDLE_VALUE)
                {
                    do
                    {
                        if (!(findData.cFileName.Equals(".") || findData.cFileName.Equals("..")))
                        {
                            if (cancellationTokenSource.Token.IsCancellationRequested)
                            {
                                cancellationTokenSource.Token.ThrowIfCancellationRequested();
                            }

                            // Keys are bare names and values are full paths built from the
                            // caller's path. For example, C:\Data with entry Docs gives
                            // C:\Data\Docs\ in folders.
                            var filePath = path + (path.EndsWith(@"\") ? string.Empty : @"\") + findData.cFileName;
                            // && binds tighter than ||. So an entry named OneDrive, in any letter
                            // case, goes to folders even without the directory attribute. Other
                            // directories are kept only when their name contains neither
                            // $recycle.bin nor system volume information.
                            if (findData.dwFileAttributes.HasFlag(FileAttributes.Directory) && !findData.cFileName.ToLower().Contains("$recycle.bin") && !findData.cFileName.ToLower().Contains("system volume information") || findData.cFileName.ToLower().Equals("onedrive"))
                            {
                                folders.Add(findData.cFileName, filePath + "\\");
                            }
                            else if (!findData.dwFileAttributes.HasFlag(FileAttributes.Directory))
                            {
                                // Dictionary.Add throws on a repeated key, which would end in the
                                // general catch and return false.
                                files.Add(findData.cFileName, filePath);
                            }
                        }
                    } while (UtilDeclare.FindNextFile(findHandle, ref findData));
                }
            }
            catch (OperationCanceledException)
            {
                if (findHandle != INVALID_HANDLE_VALUE)
                {
                    FindClose(findHandle);
                }

                throw;
            }
            catch (Exception)
            {
                if (findHandle != INVALID_HANDLE_VALUE)
                {
                    FindClose(findHandle);
                }

                return false;
            }

            // This line is reached only after the search ran. An invalid handle from FindFirstFile
            // means nothing was listed, so false is returned.
            if (findHandle != INVALID_HANDLE_VALUE)
            {
                FindClose(findHandle);
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
