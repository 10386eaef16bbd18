/*
 * Keeps saved credentials for network shares in UNCIMDet.txt, one XML item element per line with
 * drive, unc, username, password and currentuse attributes. A semicolon-separated list of share
 * paths sits in UncPath.txt. SelectCommandExecute finds the first item whose server matches a
 * chosen path and keeps its user name and decrypted password in private fields. SaveMapDetails
 * writes the new item first, marked current, then copies back every other stored item marked not
 * current, and records network shares in the path list. Errors in either method are logged and
 * swallowed.
 */
using BriveDorModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LanvaRen.ViewModels.Commands;
using LanvaRen.ViewModels.Utility;
using LanvaRen.ViewModels.BaseViewModels;
using IDComponent.Utility;

namespace LanvaRen.ViewModels.FolderSelection
{
    public class NetworkWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled by ReadFileMApIMDet from the first matching item, and left as they were when no
        /// item matches.
        /// </summary>
        string usrNme, paswrd;
        public void SelectCommandExecute(string selectedNetworkPath)
        {
            ReadFileMApIMDet(selectedNetworkPath);
        }

        void ReadFileMApIMDet(string selectedNetworkPath)
        {
            try
            {
                string actnetpath = selectedNetworkPath;
                string UncPath = string.Empty;
                Util.CurrentUser(Util.GetAppDataPath());
                string currentusr = string.Empty;
                ObjUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref currentusr);
                if (File.Exists(AppPath + IBCOMMON + "\\" + "UNCIMDet.txt"))
                {
                    string argpath = actnetpath;
                    // Reduces the selected path to its first segment: \\srv\share\dir loses its
                    // leading backslashes and is then cut at the next backslash, leaving srv.
                    if (actnetpath.StartsWith("\\\\"))
                    {
                        argpath = argpath.Substring(argpath.IndexOf("\\\\") + 2).Trim();
                    }
                    if (argpath.Contains("\\"))
                        argpath = argpath.Substring(0, argpath.IndexOf("\\")).Trim();
                    ObjUtil.Read_File(AppPath + IBCOMMON + "\\", "UNCIMDet.txt", ref UncPath);
                    // Splitting on both CR and LF with empty entries removed gives one entry per
                    // item line, whichever line ending the file uses.
                    string[] ObjIMDet = UncPath.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string objItm in ObjIMDet)
                    {
                        // Lines without the text drive are skipped; each remaining line is parsed
                        // as one XML element, and Read moves the reader onto it so GetAttribute
                        // can see its attributes.
                        if (objItm.Contains("drive"))
                        {
                            XmlReader reader = XmlReader.Create(new StringReader(objItm));
                            reader.Read();
                            // A drive of * or a single backslash marks a server-only entry. Its
                            // unc is cut to the server, so \\srv\share becomes \\srv, and a
                            // substring match in either direction against argpath srv is accepted.
                            if (reader.GetAttribute("drive").Trim() == "*" || reader.GetAttribute("drive").Trim() == "\\")
                            {
                                string uncpath = reader.GetAttribute("unc").Trim();
                                uncpath = uncpath.Substring(2);
                                if (uncpath.Contains("\\"))
                                    uncpath = uncpath.Substring(0, uncpath.IndexOf("\\"));
                                uncpath = @"\\" + uncpath;
                                if (uncpath.Contains(argpath) || argpath.Contains(uncpath))
                                {
                                    usrNme = reader.GetAttribute("username");
                                    paswrd = reader.GetAttribute("password");
                                    // paswrd now holds the DecryptPwd result rather than the
                                    // stored text.
                                    paswrd = Util.DecryptPwd(paswrd);
                                    break;
                                }
                            }
                            else if (reader.GetAttribute("drive").Trim() == "\\\\" && reader.GetAttribute("unc").Trim().Contains(argpath))
                            {
                                // A drive of two backslashes marks a server-and-share entry,
                                // matched when its full unc contains the server name; the break
                                // makes the first match in file order win.
                                usrNme = reader.GetAttribute("username");
                                paswrd = reader.GetAttribute("password");
                                paswrd = Util.DecryptPwd(paswrd);
                                break;
                            }
                        }
                    }
                }              
            }
            catch (Exception ex)
            {
                ObjUtil.Write_Trace("Error in NetworkWindowViewModel.ReadFileMApIMDet: " + ex.ToString());
                
            }
        }

        /// <summary>
        /// serverName may be \\server, \\server\share or deeper, and names ending in .img are
        /// ignored. When isOpen is true, the path is kept out of UncPath.txt but the item is still
        /// saved.
        /// </summary>
        public void SaveMapDetails(string serverName, string strUsername, string strPassword, string driveType, bool isOpen = false)
        {
            ObjUtil.Write_Trace("Saving Map Drive Details");

            string objinputxml = string.Empty;
            string allItemsXml = string.Empty;
            string oUncXml = string.Empty;
            string spwd = string.Empty;
            string szUNCContent = string.Empty;
            string szimFilelist = string.Empty;
            string szUNCimFilelist = string.Empty;
            string szImgeExt = ".img";
            Util.CurrentUser(Util.GetAppDataPath());
            string currentusr = string.Empty;
            ObjUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref currentusr);
            try
            {
                if (!serverName.EndsWith(szImgeExt) && !String.IsNullOrEmpty(serverName))
                {
                    serverName = serverName.TrimEnd(new char[] { '\\' });
                    // Example: \\srv\share\dir\ is trimmed to srv, share and dir, giving sUNCPath
                    // \\srv\share and a drive type of two backslashes; \\srv alone gives \\srv
                    // with drive type *.
                    string[] filestring = serverName.Trim(new char[] { '\\' }).Trim(new char[] { '/' }).Split(new char[] { '\\' });
                    string sUNCPath = "\\\\" + filestring[0];
                    string sDriveType = string.Empty;
                    if (filestring.Length > 1)
                    {
                        sUNCPath = "\\\\" + filestring[0] + @"\" + filestring[1];
                        sDriveType = "\\\\";
                    }
                    else
                        sDriveType = "*";
                    // EncryptPwd output goes into the new item's password attribute, and the new
                    // item carries currentuse 1.
                    spwd = IDComponent.Utility.Util.EncryptPwd(strPassword);
                    // Each value is escaped on its own, so quotes and angle brackets in a user
                    // name stay inside its attribute.
                    objinputxml = "<item drive=\"" + sDriveType + "\" unc=\"" + DirectoryHelper.EscapeAttribute(sUNCPath) + "\" username=\"" + DirectoryHelper.EscapeAttribute(strUsername) + "\" password=\"" + spwd + "\" currentuse=\"1\"/>";
                    allItemsXml = objinputxml;
                    oUncXml = AppPath + IBCOMMON + "\\" + "UNCIMDet.txt";
                    szimFilelist = ObjUtil.APPDATA_PATH + IBCOMMON + "\\" + "UncPath.txt";
                    // Both files are read into memory here and each is deleted only just before
                    // it is written again, so an error in between leaves the saved entries as
                    // they were.
                    if (File.Exists(oUncXml))
                    {
                        ObjUtil.Write_UITrace("NetworkPathForBrowser.SaveMapDetails: Deleting file: " + oUncXml);
                        // When UNCIMDet.txt does not exist, both contents stay empty, so the
                        // rewrite below starts from no stored items and no stored paths.
                        ObjUtil.Read_File(ObjUtil.APPDATA_PATH + IBCOMMON + "\\", "UNCIMDet.txt", ref szUNCContent);
                        ObjUtil.Read_File(ObjUtil.APPDATA_PATH + IBCOMMON + "\\", "UncPath.txt", ref szUNCimFilelist);
                    }
                    string[] Uncimdetails = szUNCContent.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // Path list entries are separated by semicolons and are stored with a trailing
                    // backslash.
                    List<string> lstimpath = new List<string>(szUNCimFilelist.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                    if (driveType == "Network")
                    {
                        // The path gets a trailing backslash and is added only when isOpen is
                        // false and the list lacks it ignoring case, so \\srv\share and
                        // \\SRV\SHARE\ count as one entry.
                        if (!lstimpath.Contains(sUNCPath.EndsWith("\\") ? sUNCPath : sUNCPath + "\\", StringComparer.OrdinalIgnoreCase) && !isOpen)
                        {
                            lstimpath.Add(sUNCPath.EndsWith("\\") ? sUNCPath : sUNCPath + "\\");
                        }
                    }
                    // UncPath.txt is rewritten from the list whether or not driveType is Network,
                    // so other drive types keep the list as read.
                    Util.DeleteFileEx(szimFilelist);
                    ObjUtil.WriteFile_Append(ObjUtil.APPDATA_PATH + IBCOMMON + "\\", "UncPath.txt", string.Join(";", lstimpath), Encoding.Unicode, false);
                    foreach (string imdetails in Uncimdetails)
                    {
                        if (imdetails.Contains("drive"))
                        {
                            XmlReader reader = XmlReader.Create(new StringReader(imdetails));
                            reader.Read();
                            // The old entry for this path is dropped here so it is not listed
                            // twice; only an exact, case-insensitive match of the trimmed unc
                            // against the new entry's unc (server and share) drops it.
                            if (reader.GetAttribute("unc")?.ToLower().Trim() != sUNCPath.ToLower())
                            {
                                // The stored password is copied still encrypted; attribute values
                                // come back unescaped from the reader and are escaped again here.
                                // A missing attribute is written back empty.
                                string keptItemXml = "<item drive=\"" + DirectoryHelper.EscapeAttribute(reader.GetAttribute("drive")?.Trim()) + "\" unc=\"" + DirectoryHelper.EscapeAttribute(reader.GetAttribute("unc")?.Trim()) + "\" username=\"" + DirectoryHelper.EscapeAttribute(reader.GetAttribute("username")?.Trim()) + "\" password=\"" + DirectoryHelper.EscapeAttribute(reader.GetAttribute("password")?.Trim()) + "\" currentuse=\"0\"/>";
                                // Kept items follow the new one, each on its own line, in their
                                // original file order.
                                allItemsXml += Environment.NewLine + keptItemXml;
                            }
                        }
                    }
                    // allItemsXml always starts from objinputxml, so this fallback only matters
                    // if both are empty.
                    if (String.IsNullOrEmpty(allItemsXml))
                    {
                        allItemsXml = objinputxml;
                    }
                    // The new item sits on the first line, so ReadFileMApIMDet reaches it before
                    // any kept item that matches the same server.
                    Util.DeleteFileEx(oUncXml);
                    ObjUtil.WriteFile_Append(AppPath + IBCOMMON + "\\", "UNCIMDet.txt", allItemsXml, Encoding.Unicode, false);
                    ObjUtil.Write_Trace("NetworkView.SaveMapDetails: Details saved to file " + oUncXml);
                }
            }
            catch (Exception ex)
            {
                // The full exception is logged and not rethrown, so callers get no signal that the
                // save failed.
                ObjUtil.Write_Trace("Error in NetworkView.SaveMapDetails: " + ex.ToString());
            }
        }
    }
}
