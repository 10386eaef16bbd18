// Stand-in for the IDComponent library: the GarviNix helpers plus passwords, saved map details,
// profile writing and log reading.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using BriveDorModels;
using IDComponent.AppResource;

namespace IDComponent.Utility
{
    /// <summary>
    /// Shares every member of GarviNix.Utility.Util (same data folder, joining rule and profile).
    /// Saved map details are IBCOMMON\UNCIMDet.txt in the data folder, one line per share:
    /// &lt;item drive="\\" unc="\\server\share" username="..." password="(EncryptPwd text)" currentuse="1"/&gt;
    /// (drive "*" with unc "\\server" for a whole server).
    /// </summary>
    public class Util : GarviNix.Utility.Util
    {
        #region Members
        private static readonly byte[] PasswordKey = Encoding.ASCII.GetBytes("LanvaRen.Stubs.PasswordKey.2026!");
        private static readonly byte[] PasswordIV = Encoding.ASCII.GetBytes("LanvaRen.IV.2026");

        /// <summary>
        /// Logon, password and account errors first, then connection errors; any other code ranks
        /// after these.
        /// </summary>
        private static readonly int[] ErrorPriority = { 1326, 86, 1327, 1328, 1330, 1331, 5, 1219, 53, 1232, 1225, 1222, 1220, 15, 12, 87, 1223 };

        /// <summary>
        /// The path that the last successful connection resolved to.
        /// </summary>
        public string newPathUNC { get; set; }
        #endregion

        #region Constructors
        public Util(string appDataPath, string exePath, string profileName) : base(appDataPath, exePath, profileName)
        {
        }

        public Util(string localPath, string startupPath) : base(localPath, startupPath, GetCurrentProfilename())
        {
        }
        #endregion

        #region Settings
        /// <summary>
        /// The data folder, as GetAppDataPath: the files this path is used for (UNCIMDet.txt,
        /// UncPath.txt, MapTrmn.txt) are the same ones other dialogs reach through GetAppDataPath.
        /// </summary>
        public static string GetLocalPath()
        {
            return GetAppDataPath();
        }

        /// <summary>
        /// Removes the characters that a Windows file name cannot hold.
        /// </summary>
        public static string StripSpecialChars(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return new string(text.Where(c => c >= 32 && "\"<>|:*?\\/".IndexOf(c) < 0).ToArray());
        }

        public void WriteUserProfile(string folder, string iniFile, string section, string key, string value)
        {
            WriteIniValue(JoinPath(folder, iniFile), section, key, value);
        }
        #endregion

        #region Passwords
        /// <summary>
        /// AES with the stand-ins' fixed key, as Base64 text; empty for an empty password.
        /// </summary>
        public static string EncryptPwd(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(PasswordKey, PasswordIV))
            {
                byte[] plain = Encoding.UTF8.GetBytes(password);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// The password that EncryptPwd turned into text; empty when the text is not such a value.
        /// </summary>
        public static string DecryptPwd(string encrypted)
        {
            if (string.IsNullOrEmpty(encrypted))
            {
                return string.Empty;
            }
            try
            {
                using (Aes aes = Aes.Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor(PasswordKey, PasswordIV))
                {
                    byte[] cipher = Convert.FromBase64String(encrypted.Trim());
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion

        #region Files
        /// <summary>
        /// Deletes the file if it is there; failures are traced, not thrown.
        /// </summary>
        public static void DeleteFileEx(string path)
        {
            try
            {
                SecureFile.Delete(path);
            }
            catch (Exception ex)
            {
                AppendTrace(GetAppDataPath(), TraceFile, null, "Util.DeleteFileEx: " + path + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Writes or appends the text, creating the folder when it is missing.
        /// </summary>
        public void WriteFile_Append(string folder, string fileName, string content, Encoding encoding, bool append)
        {
            string path = JoinPath(folder, fileName);
            CreateFolderOf(path);
            if (append)
            {
                File.AppendAllText(path, content, encoding);
            }
            else
            {
                File.WriteAllText(path, content, encoding);
            }
        }

        /// <summary>
        /// The start of a large log: at most maxLength characters, cut after the last separator so
        /// that only whole lines are returned; the whole file when it is shorter.
        /// </summary>
        public string ReadLogFile(string path, char separator, int maxLength)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            using (StreamReader reader = new StreamReader(path, true))
            {
                if (maxLength <= 0)
                {
                    return reader.ReadToEnd();
                }
                char[] buffer = new char[maxLength];
                string text = new string(buffer, 0, reader.ReadBlock(buffer, 0, maxLength));
                if (reader.Peek() >= 0)
                {
                    int cut = text.LastIndexOf(separator);
                    if (cut > 0)
                    {
                        text = text.Substring(0, cut + 1);
                    }
                }
                return text;
            }
        }
        #endregion

        #region Network
        /// <summary>
        /// errors holds one Win32 error code (decimal text) per failed attempt. The code ranked
        /// highest is returned as its system message; an entry that is not a number is returned as
        /// it is; no entries give an empty string.
        /// </summary>
        public string GetErrorByPriority(List<string> errors)
        {
            if (errors == null || errors.Count == 0)
            {
                return string.Empty;
            }
            string chosen = errors.OrderBy(e => int.TryParse(e?.Trim(), out int code) && Array.IndexOf(ErrorPriority, code) >= 0 ? Array.IndexOf(ErrorPriority, code) : ErrorPriority.Length).First();
            return int.TryParse(chosen?.Trim(), out int error) ? new Win32Exception(error).Message : chosen;
        }

        /// <summary>
        /// The saved map details (UNCIMDet.txt) for uncPath, or null. drive, when not empty, must
        /// equal the item's drive. exactMatch: only an item for that very path; else the item for
        /// the path itself, then the longest saved path that holds it, then an item whose server is
        /// the given name (e.g. "srv"); among equals the first in the file, the newest.
        /// decryptPassword: Password as plain text, else as stored.
        /// </summary>
        public MapDriveUNCInfo ReadMapInformation(string drive, string uncPath, bool exactMatch, bool decryptPassword)
        {
            string wanted = (uncPath ?? string.Empty).Trim().Trim('\\');
            if (wanted.Length == 0)
            {
                return null;
            }
            string content = string.Empty;
            Read_File(APPDATA_PATH + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\", "UNCIMDet.txt", ref content);
            MapDriveUNCInfo best = null;
            int bestRank = -1;
            foreach (string line in content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!line.Contains("drive"))
                {
                    continue;
                }
                using (XmlReader reader = XmlReader.Create(new StringReader(line)))
                {
                    reader.Read();
                    string itemDrive = reader.GetAttribute("drive")?.Trim() ?? string.Empty;
                    string unc = reader.GetAttribute("unc")?.Trim() ?? string.Empty;
                    string stored = unc.Trim('\\');
                    if ((!string.IsNullOrEmpty(drive) && !string.Equals(itemDrive, drive.Trim(), StringComparison.OrdinalIgnoreCase)) || stored.Length == 0)
                    {
                        continue;
                    }
                    // The path itself ranks above every holder, a longer holder above a shorter one,
                    // and a holder above an item found by its server name alone.
                    int rank = -1;
                    if (string.Equals(stored, wanted, StringComparison.OrdinalIgnoreCase))
                    {
                        rank = int.MaxValue;
                    }
                    else if (!exactMatch && wanted.StartsWith(stored + "\\", StringComparison.OrdinalIgnoreCase))
                    {
                        rank = stored.Length;
                    }
                    else if (!exactMatch && string.Equals(stored.Split('\\')[0], wanted, StringComparison.OrdinalIgnoreCase))
                    {
                        rank = 0;
                    }
                    if (rank > bestRank)
                    {
                        string password = reader.GetAttribute("password")?.Trim() ?? string.Empty;
                        bestRank = rank;
                        best = new MapDriveUNCInfo
                        {
                            UNCPath = unc,
                            UserName = reader.GetAttribute("username")?.Trim() ?? string.Empty,
                            Password = decryptPassword ? DecryptPwd(password) : password
                        };
                    }
                }
            }
            return best;
        }
        #endregion

        #region System
        public static void OpenHelpUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Plain stand-in: the machine is not shut down; the request is written to the trace.
        /// </summary>
        public void ShutdownSystem()
        {
            Write_Trace("Util.ShutdownSystem: shutdown requested");
        }
        #endregion
    }
}
