// Stand-in for the GarviNix library: settings, profile, file, trace and network helpers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GarviNix.AppResource;

namespace GarviNix.Utility
{
    /// <summary>
    /// Helpers bound to one data folder (APPDATA_PATH).
    /// The data folder is the LANVAREN_APPDATA environment variable when it is set, else
    /// CommonApplicationData\BriveDor\; it always ends with a separator because callers append
    /// "IBCOMMON\..." to it.
    /// A folder and a file name are joined as the callers join them: folder + name when the folder
    /// ends with '\' or '/', else folder + "\" + name. So on any system the file name is the same
    /// string that the calling code builds itself.
    /// The user profile is an INI file: IBCOMMON\&lt;IBWINIDRIVEINI&gt; in the data folder,
    /// "[section]" lines and "key=value" lines, names compared without regard to case.
    /// </summary>
    public class Util
    {
        #region Members
        internal const string DataFolderVariable = "LANVAREN_APPDATA";
        private const string UITraceFile = "UITrace.log";
        internal const string TraceFile = "Trace.log";
        private static readonly object traceLock = new object();
        private readonly string profileName;

        public string APPDATA_PATH { get; }
        #endregion

        #region Constructors
        public Util() : this(GetAppDataPath(), AppDomain.CurrentDomain.BaseDirectory, GetCurrentProfilename())
        {
        }

        /// <summary>
        /// exePath is the program folder; none of the helpers here needs it.
        /// </summary>
        public Util(string appDataPath, string exePath, string profileName)
        {
            APPDATA_PATH = appDataPath;
            this.profileName = profileName;
        }
        #endregion

        #region Settings and profile
        public static string GetAppDataPath()
        {
            string path = Environment.GetEnvironmentVariable(DataFolderVariable);
            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\BriveDor\\";
            }
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The name of the profile whose folder (IBCOMMON\&lt;name&gt;) holds the user's sessions and
        /// settings: the signed-in account, else the Windows user.
        /// </summary>
        public static string GetCurrentProfilename()
        {
            return CurrentUser(GetAppDataPath());
        }

        /// <summary>
        /// The user whose folder under IBCOMMON holds the current data: the signed-in account of the
        /// profile in appDataPath, or the Windows user name when no account is recorded.
        /// </summary>
        public static string CurrentUser(string appDataPath)
        {
            string user = CurrentLoggedInUser(appDataPath);
            return string.IsNullOrEmpty(user) ? Environment.UserName : user;
        }

        /// <summary>
        /// The signed-in account: the UserName key of the profile in appDataPath; empty when there is
        /// none.
        /// </summary>
        public static string CurrentLoggedInUser(string appDataPath)
        {
            string user = ReadIniValue(ProfileIniPath(appDataPath), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "UserName");
            return user ?? string.Empty;
        }

        /// <summary>
        /// A cobrand build ships its own icon in the images folder beside the program.
        /// </summary>
        public static bool IsCoBrandProduct
        {
            get { return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "form_icon.ico")); }
        }

        /// <summary>
        /// The product name of the main program file, or the plain product name when that file
        /// names none.
        /// </summary>
        public static string ProductName
        {
            get
            {
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceDictionary.Resources.GetResource("GUI_EXE_NAME"));
                if (File.Exists(exe))
                {
                    string name = FileVersionInfo.GetVersionInfo(exe).ProductName;
                    if (!string.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }
                return ResourceDictionary.Resources.GetResource("StrPortable");
            }
        }

        /// <summary>
        /// True in a remote desktop session.
        /// </summary>
        public static bool IsThinClient
        {
            get
            {
                string session = Environment.GetEnvironmentVariable("SESSIONNAME");
                return session != null && session.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// True when a process of that program file runs in the current user's session.
        /// </summary>
        public static bool IsProcessRunningFromCurrentProfile(string exeName)
        {
            try
            {
                int session = Process.GetCurrentProcess().SessionId;
                return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)).Any(p => p.SessionId == session);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// File name of the sync settings: the SyncConfigFile key of the profile, else
        /// "SyncConfig.xml".
        /// </summary>
        public static string SyncConfigFile(string appDataPath)
        {
            string name = ReadIniValue(ProfileIniPath(appDataPath), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "SyncConfigFile");
            return string.IsNullOrEmpty(name) ? "SyncConfig.xml" : name;
        }

        /// <summary>
        /// The special folders a backup set starts with, each ending with "\".
        /// </summary>
        public static List<string> GetDefaultBackupset()
        {
            Environment.SpecialFolder[] folders =
            {
                Environment.SpecialFolder.Desktop, Environment.SpecialFolder.MyDocuments, Environment.SpecialFolder.MyPictures,
                Environment.SpecialFolder.MyMusic, Environment.SpecialFolder.MyVideos, Environment.SpecialFolder.Favorites
            };
            List<string> paths = new List<string>();
            foreach (Environment.SpecialFolder folder in folders)
            {
                string path = Environment.GetFolderPath(folder);
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    path = path.EndsWith("\\") ? path : path + "\\";
                    if (!paths.Contains(path, StringComparer.OrdinalIgnoreCase))
                    {
                        paths.Add(path);
                    }
                }
            }
            return paths;
        }

        public void ReadUserProfile(string folder, string iniFile, string section, string key, ref string value)
        {
            string found = ReadIniValue(JoinPath(folder, iniFile), section, key);
            if (found != null)
            {
                value = found;
            }
        }
        #endregion

        #region Files
        /// <summary>
        /// Reads the whole file; a missing file leaves content as it was.
        /// </summary>
        public void Read_File(string folder, string fileName, ref string content)
        {
            string path = JoinPath(folder, fileName);
            if (File.Exists(path))
            {
                content = File.ReadAllText(path);
            }
        }

        /// <summary>
        /// isFolder: delete a folder with all it holds; else one file.
        /// </summary>
        public static void Delete(bool isFolder, string path)
        {
            if (isFolder)
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            else
            {
                SecureFile.Delete(path);
            }
        }

        /// <summary>
        /// Tests write access by creating and deleting a file in the folder. useParentIfMissing: a
        /// folder that does not exist yet is judged by its nearest existing parent; otherwise a
        /// missing folder gives false.
        /// </summary>
        public Task<bool> ChkforWriteAccess_Folder(string path, bool useParentIfMissing)
        {
            return Task.Run(() =>
            {
                try
                {
                    string folder = path;
                    while (useParentIfMissing && !string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                    {
                        folder = Path.GetDirectoryName(folder.TrimEnd('\\', '/'));
                    }
                    if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    {
                        return false;
                    }
                    string probe = Path.Combine(folder, "wrt" + Guid.NewGuid().ToString("N") + ".tmp");
                    File.WriteAllText(probe, string.Empty);
                    File.Delete(probe);
                    return true;
                }
                catch (Exception ex)
                {
                    Write_Trace("Util.ChkforWriteAccess_Folder: no write access to " + path + ": " + ex.Message);
                    return false;
                }
            });
        }

        /// <summary>
        /// The non-empty lines of an exclusion list in the IBCOMMON folder; empty when the file is
        /// missing.
        /// </summary>
        public List<string> GetExcludedItems(string fileName)
        {
            string path = APPDATA_PATH + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + fileName;
            if (!File.Exists(path))
            {
                return new List<string>();
            }
            return File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }

        /// <summary>
        /// Wildcard match ('*' any run of characters, '?' one character), without regard to case,
        /// against the whole path or its last part. Trailing '\' of either side is ignored.
        /// </summary>
        public bool IsItemMatchingWithRegEx(string pattern, string path)
        {
            if (string.IsNullOrWhiteSpace(pattern) || string.IsNullOrEmpty(path))
            {
                return false;
            }
            string regex = "^" + Regex.Escape(pattern.Trim().TrimEnd('\\')).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            string trimmed = path.TrimEnd('\\');
            string name = trimmed.Substring(trimmed.LastIndexOf('\\') + 1);
            return Regex.IsMatch(trimmed, regex, RegexOptions.IgnoreCase) || Regex.IsMatch(name, regex, RegexOptions.IgnoreCase);
        }
        #endregion

        #region Drives and network
        public bool IsRemovableDrive(string driveName)
        {
            try
            {
                return new DriveInfo(driveName).DriveType == DriveType.Removable;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// One ping with a 2 second timeout; false on any failure.
        /// </summary>
        public bool PingDrive(string host)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    return ping.Send(host, 2000).Status == IPStatus.Success;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Trace
        /// <summary>
        /// Appends a timestamped line to UITrace.log in the data folder and to the trace listeners.
        /// </summary>
        public void Write_UITrace(string text)
        {
            AppendTrace(APPDATA_PATH, UITraceFile, profileName, text);
        }

        /// <summary>
        /// Appends a timestamped line to Trace.log in the data folder and to the trace listeners.
        /// </summary>
        public void Write_Trace(string text)
        {
            AppendTrace(APPDATA_PATH, TraceFile, profileName, text);
        }

        /// <summary>
        /// Never throws: tracing is called from error handlers.
        /// </summary>
        internal static void AppendTrace(string folder, string fileName, string profile, string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + profile + "] " + text;
            try
            {
                Trace.WriteLine(line);
                string path = JoinPath(folder, fileName);
                lock (traceLock)
                {
                    CreateFolderOf(path);
                    File.AppendAllText(path, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Shared helpers
        internal static string JoinPath(string folder, string fileName)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return fileName;
            }
            return folder.EndsWith("\\") || folder.EndsWith("/") ? folder + fileName : folder + "\\" + fileName;
        }

        internal static void CreateFolderOf(string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        internal static string ProfileIniPath(string appDataPath)
        {
            return JoinPath(appDataPath, ResourceDictionary.Resources.GetResource("IBCOMMON")) + "\\" + ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
        }

        /// <summary>
        /// The value of key in [section]; null when the file, section or key is missing.
        /// </summary>
        internal static string ReadIniValue(string iniPath, string section, string key)
        {
            if (!File.Exists(iniPath))
            {
                return null;
            }
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(iniPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && line.Contains("="))
                {
                    int pos = line.IndexOf('=');
                    if (string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(pos + 1).Trim();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets key in [section], adding the key, the section or the file as needed.
        /// </summary>
        internal static void WriteIniValue(string iniPath, string section, string key, string value)
        {
            List<string> lines = File.Exists(iniPath) ? File.ReadAllLines(iniPath).ToList() : new List<string>();
            int sectionLine = -1, insertAt = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (sectionLine >= 0)
                    {
                        break;
                    }
                    if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionLine = i;
                        insertAt = i + 1;
                    }
                }
                else if (sectionLine >= 0 && line.Length > 0)
                {
                    int pos = line.IndexOf('=');
                    if (pos >= 0 && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = line.Substring(0, pos).Trim() + "=" + value;
                        File.WriteAllLines(iniPath, lines, Encoding.Unicode);
                        return;
                    }
                    insertAt = i + 1;
                }
            }
            if (sectionLine < 0)
            {
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, key + "=" + value);
            CreateFolderOf(iniPath);
            File.WriteAllLines(iniPath, lines, Encoding.Unicode);
        }
        #endregion
    }
}
