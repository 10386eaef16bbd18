/*
 * A popup lets the user type or pick a network share path, enter a username and password, and
 * check that the share can be reached before its details are stored. The constructor sets the
 * starting visibility flags, reads the resource folder names and wires the commands, so it must
 * run before NetworkPath_Load, which fills the saved-path drop-down from UNCIMDet.txt and prefills
 * any stored credentials. ValidateCommandExecute checks the input and pings the server for a new
 * path. It then tries the connection on worker threads while the UI thread pumps messages and
 * watches for the MapTrmn.txt marker file that AbortValidation writes. On success SaveMapDetails
 * rewrites UNCIMDet.txt and UncPath.txt. Passwords reach the view only through the
 * OnVerifypswdPathChanged event, not through a bound property.
 */
using IDComponent.AppResource;
using IDComponent.Utility;
using BriveDorModels;
using LanvaRen.ViewModels.BaseViewModels;
using LanvaRen.ViewModels.Commands;
using LanvaRen.ViewModels.FolderSelection;
using LanvaRen.ViewModels.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace LanvaRen.ViewModels.Folder_Selection
{
    /// <summary>
    /// Popup state is held in bound properties, and the two worker threads are kept in fields so
    /// that AbortValidation can reach them from outside the validation call.
    /// </summary>
    public class VerifyNetworkPathWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in the constructor and used for tracing, file reads and writes, and the ping;
        /// NetworkPath_Load declares a local of the same name that hides it.
        /// </summary>
        private Util objUtil = null;
        /// <summary>
        /// loadThread runs the connection attempt and thread runs the server ping; both are started
        /// only inside ValidateCommandExecute.
        /// </summary>
        private Thread loadThread = null, thread = null;
        /// <summary>
        /// Set when the marker file is seen or AbortValidation runs; once it is true,
        /// ValidateCommandExecute returns right after its wait loops without touching the popup
        /// state.
        /// </summary>
        private bool closed = false;
        /// <summary>
        /// True when the constructor got a null or empty path; it selects the full check (path
        /// format plus ping) in ValidateCommandExecute instead of the credentials-only check.
        /// </summary>
        private bool isNewValidation;

        //Backup Path interface bool flags
        private bool isProgressVisible = false;
        private bool isValidateBtnEnabled = false;
        private bool isResetBtnEnabled = false;
        private bool isUncTextBoxVisible = false;
        /// <summary>
        /// Share paths read from UNCIMDet.txt for the drop-down; NetworkPath_Load sets it to null
        /// for a new drive, which ResetCommandExecute allows for.
        /// </summary>
        private ObservableCollection<string> uncPaths;
        private bool isComboPathVisible;
        private bool isNetworkDetailsPopupEnabled = false;
        private string errorMessage;
        /// <summary>
        /// password receives the PasswordBox text only when Validate is pressed; before that it may
        /// be null even if the box shows text filled through the event.
        /// </summary>
        private string uNCPath = null, username, password;
        private string uncPathSelected = null;
        /// <summary>
        /// Raised with a password (or null or empty) so the view can fill its password box; it is
        /// raised without a null check, so a handler must be attached before NetworkPath_Load,
        /// ResetCommandExecute or SelectedIndexChanged run, or the call throws into their catch
        /// blocks.
        /// </summary>
        public event EventHandler<string> OnVerifypswdPathChanged;
        // Events to close the NetworkPath Popup
        public event Action CloseNetworkPopup;

        // Event to Update Closed Status of the NetworkPath Popup.
        public event Action<bool> UpdateClosedStatus;
        /// <summary>
        /// Invoked without a null check in ResetCommandExecute, so the view must subscribe before
        /// Reset can be used.
        /// </summary>
        public event Action ClearComboBoxSelectedItem;

        /// <summary>
        /// One of these three focus events is chosen by matching the error text against localized
        /// label text.
        /// </summary>
        public event Action FocusUserName;
        public event Action FocusPassword;
        public event Action FocusUncPath;

        //UI commands
        public RelayCommand ResetCommand { get; set; }
        public RelayCommand ValidateCommand { get; set; }
        public RelayCommand EditUNCPathCommand { get; set; }

        public bool IsProgressVisible
        {
            get { return isProgressVisible; }
            set { SetProperty(ref isProgressVisible, value); }
        }

        /// <summary>
        /// Static, so the path returned by the last successful connection is shared by every
        /// instance of this view model.
        /// </summary>
        public static string strNewUNC { get; set; }

        /// <summary>
        /// Gets or sets the property value. Is validate button enabled in Folder Network popup window. 
        /// </summary>  
        public bool IsValidateBtnEnabled
        {
            get { return isValidateBtnEnabled; }
            set { SetProperty(ref isValidateBtnEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the property value. Is reset button enabled in Folder Network popup window.
        /// </summary>        
        public bool IsResetBtnEnabled
        {
            get { return isResetBtnEnabled; }
            set { SetProperty(ref isResetBtnEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        public bool IsUncTextBoxVisible
        {
            get { return isUncTextBoxVisible; }
            set { SetProperty(ref isUncTextBoxVisible, value); }
        }

        public ObservableCollection<string> UncPaths
        {
            get { return uncPaths; }
            set { SetProperty(ref uncPaths, value); }
        }

        public bool IsComboPathVisible
        {
            get { return isComboPathVisible; }
            set { SetProperty(ref isComboPathVisible, value); }
        }


        /// <summary>
        /// Gets or sets the property value. Is network details popup enabled in Folder Network popup window. 
        /// </summary>        
        public bool IsNetworkDetailsPopupEnabled
        {
            get { return isNetworkDetailsPopupEnabled; }
            set { SetProperty(ref isNetworkDetailsPopupEnabled, value); }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }

        /// <summary>
        /// Unlike Username and Password, this setter raises the change notice even when the value
        /// is unchanged.
        /// </summary>
        public string UNCPath
        {
            get
            {
                return uNCPath;
            }
            set
            {
                uNCPath = value;
                RaisePropertyChanged(nameof(UNCPath));
            }
        }

        /// <summary>
        /// The notice is raised only when the value differs, so setting the same text again does
        /// not refresh bindings.
        /// </summary>
        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                if (value != username)
                {
                    username = value;
                    RaisePropertyChanged(nameof(Username));
                }
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                if (value != password)
                {
                    password = value;
                    RaisePropertyChanged(nameof(Password));
                }
            }
        }

        public string UncPathSelected
        {
            get { return uncPathSelected; }
            set { SetProperty(ref uncPathSelected, value); }
        }

        /// <summary>
        /// Used to verify the network path for backup when try to validate backup path. 
        /// To open the unc path window - isnewdrive flag to verify the path for the first time.
        /// </summary>
        /// <param name="isnewDrive"></param>
        /// <param name="uncPath"></param>
        public VerifyNetworkPathWindowViewModel(bool isnewDrive, string uncPath)
        {
            // Set before the try block so it holds an empty string even if reading the user
            // profile below fails.
            sTempUserName = string.Empty;
            try
            {
                // The popup opens in text-box mode with both buttons and the details panel
                // enabled; NetworkPath_Load may switch to drop-down mode later.
                IsComboPathVisible = false;
                IsUncTextBoxVisible = true;
                IsResetBtnEnabled = true;
                IsValidateBtnEnabled = true;
                IsNetworkDetailsPopupEnabled = true;
                // Example: an empty or null uncPath gives true, and the path text "\\srv\share"
                // gives false.
                isNewValidation = string.IsNullOrEmpty(uncPath) ? true : false;

                UncPaths = new ObservableCollection<string>();
                // Util is built from the local path and the application start-up folder; its
                // APPDATA_PATH is the root for all files used here.
                objUtil = new Util(Util.GetLocalPath(), System.Windows.Forms.Application.StartupPath);
                // These resource values name the common settings folder and profile entries, and
                // the rest of the class builds file paths from them.
                IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
                IBWINIDRIVEINI=IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                ELMERAIDRIVE= IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                IBWINSERVERINI=IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
                // Reads the stored username from the profile file in the common folder into
                // sTempUserName.
                objUtil.ReadUserProfile(objUtil.APPDATA_PATH + IBCOMMON +"\\", IBWINIDRIVEINI, ELMERAIDRIVE, "username", ref sTempUserName);
                // Each command can always run; its enabled state in the UI comes from the
                // IsValidateBtnEnabled and IsResetBtnEnabled properties instead.
                ResetCommand = new RelayCommand(o => ResetCommandExecute(o), o => true);
                ValidateCommand = new RelayCommand(o => ValidateCommandExecute(o), o => true);
                EditUNCPathCommand = new RelayCommand(o => EditUNCPathCommandExecute(o), o => true);
                // A marker file left from an earlier abort is removed, otherwise the first wait
                // loop in ValidateCommandExecute would close the popup at once.
                if (File.Exists(ObjUtil.APPDATA_PATH + IBCOMMON +"\\" + "MapTrmn.txt"))
                {
                    SecureFile.Delete(ObjUtil.APPDATA_PATH + IBCOMMON +"\\" + "MapTrmn.txt");
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace("Error in VerifyNetworkPathWindowViewModel.VerifyNetworkPathWindowViewModel: " + ex.ToString());
            }
        }

        string sTempUserName = string.Empty;

        /// <summary>
        /// For a new drive all fields are cleared and loading stops; otherwise saved share paths
        /// and stored credentials are loaded and the drop-down or text box is chosen. Errors are
        /// only traced, leaving whatever was set before the failure.
        /// </summary>
        public void NetworkPath_Load(bool isNewDrive, string uncPath = "")
        {
            try
            {
                // The caller's path is kept as the selected item; the lookup below and the
                // drop-down choice both depend on it.
                UncPathSelected = uncPath;
                if (isNewDrive == true)
                {
                    UncPaths = null;
                    UNCPath = null;
                    Username = null;
                    IsResetBtnEnabled = false;
                    // A null password clears the view's password box through its handler.
                    OnVerifypswdPathChanged(this, null);
                    return;
                }
                //Load CurrentUserSettings for finding job path
                Util objUtil = new Util(Util.GetLocalPath(), System.Windows.Forms.Application.StartupPath);
                Util.CurrentUser(objUtil.APPDATA_PATH);
                // The marker file is cleared here too so a fresh validation is not ended by an
                // earlier abort.
                IDComponent.Utility.Util.DeleteFileEx(objUtil.APPDATA_PATH + IBCOMMON + "\\MapTrmn.txt");
                //Display UNC Path if already set
                ErrorMessage = string.Empty;                
                string _dValue = string.Empty;
                if (System.IO.File.Exists(objUtil.APPDATA_PATH + IBCOMMON + "\\UNCIMDet.txt"))
                {                    
                    objUtil.Read_File(objUtil.APPDATA_PATH + IBCOMMON + "\\", "UNCIMDet.txt", ref _dValue);
                    // The saved share paths (drive \\) fill the drop-down, each once, in the order
                    // they were saved; SelectedIndexChanged finds their details by the same unc.
                    foreach (string xml in _dValue.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (xml.Contains("drive"))
                        {
                            // Each line holds one item element, and Read moves onto it so its
                            // attributes can be read; a line missing the unc or drive attribute
                            // throws at Trim and ends the whole load in the catch.
                            XmlReader xmlReader = XmlReader.Create(new StringReader(xml));
                            xmlReader.Read();
                            string unc = xmlReader.GetAttribute("unc").Trim();
                            if (xmlReader.GetAttribute("drive").Trim() == @"\\" && !UncPaths.Contains(unc))
                                UncPaths.Add(unc);
                        }
                    }
                    // UncPath.txt holds share paths joined by semicolons, each ending in a
                    // backslash, as SaveMapDetails writes them.
                    string uncPathFile = objUtil.APPDATA_PATH + IBCOMMON + "\\UncPath.txt";
                    List<string> UNCItemList = null;
                    if (System.IO.File.Exists(uncPathFile))
                    {
                        string xmls = string.Empty;
                        objUtil.Read_File(objUtil.APPDATA_PATH + IBCOMMON + "\\", "UncPath.txt", ref xmls);
                        UNCItemList = new List<string>(xmls.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
                    }

                    var name = UncPathSelected;

                    // The stored map details are looked up first by the full selected path and
                    // then by its first segment: "\\srv\share\dir" trimmed of backslashes and
                    // split gives "srv".
                    MapDriveUNCInfo UNC_Json_Existing_Drive = ObjUtil.ReadMapInformation("", name, false, true);
                    if (UNC_Json_Existing_Drive == null)
                        UNC_Json_Existing_Drive = ObjUtil.ReadMapInformation("", name.Trim(new char[] { '\\' }).Split(new char[] { '\\' })[0], false, true);

                    if (UNC_Json_Existing_Drive != null)
                    {
                        if (!string.IsNullOrEmpty(UNC_Json_Existing_Drive?.UNCPath))
                        {
                            // Credentials are prefilled only when the stored path plus a trailing
                            // backslash is listed in UncPath.txt. For example, "\\srv\share"
                            // matches the entry "\\srv\share\"; this list lookup is
                            // case-sensitive.
                            if (UNCItemList != null && UNCItemList.Contains(UNC_Json_Existing_Drive?.UNCPath + "\\"))
                            {
                                UNCPath = UNC_Json_Existing_Drive.UNCPath.Trim();
                                Username = UNC_Json_Existing_Drive.UserName.Trim();
                                // The stored password goes to the view through the event; the
                                // Password property stays as it was.
                                OnVerifypswdPathChanged(this, UNC_Json_Existing_Drive.Password.Trim());
                            }
                        }                        
                    }                    
                }
               

                // Without stored details, the text box shows the path the caller passed in.
                if (string.IsNullOrEmpty(UNCPath))
                    UNCPath = uncPath;

                // The drop-down is shown only with more than one saved path and no path passed in;
                // then the first is preselected. With one saved path the text box stays.
                if (UncPaths.Count > 1 && string.IsNullOrEmpty(UncPathSelected))
                {
                    UncPathSelected = UncPaths[0];
                    IsComboPathVisible = true;
                    IsUncTextBoxVisible = false;
                }
                else
                {
                    IsComboPathVisible = false;
                    IsUncTextBoxVisible = true;
                }

                // Reset is enabled when any field has text; Password here is only the last
                // validated value, not what the view's box may show.
                if (string.IsNullOrEmpty(UNCPath) && string.IsNullOrEmpty(Username) && string.IsNullOrEmpty(Password))
                    IsResetBtnEnabled = false;
                else
                    IsResetBtnEnabled = true;
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace("Error in VerifyNetworkPathWindowViewModel.NetworkPath_Load: " + ex.ToString());
            }
        }

        /// <summary>
        /// Expects the view's PasswordBox as the command parameter; any other object makes the cast
        /// throw into the catch. For a new path it validates the input and pings the server,
        /// otherwise it only checks credentials. It then connects and either saves and closes or
        /// shows the highest-priority error.
        /// </summary>
        public void ValidateCommandExecute(object o)
        {
            try
            {
                objUtil.Write_UITrace("Validate Button Clicked");
                Password = ((PasswordBox)o).Password;
                // The details panel is locked while checking and unlocked again on each failure
                // path below.
                IsNetworkDetailsPopupEnabled = false;
                List<string> listError = new List<string>();
                string newUncPath = string.Empty, server = string.Empty;
                if (IsComboPathVisible)
                {
                    // In drop-down mode the selected path becomes the path to check.
                    UNCPath = UncPathSelected;
                }
                // A path that does not start with \\ is trimmed; the server name below is trimmed
                // in every case.
                if (!string.IsNullOrEmpty(UNCPath) && !UNCPath.StartsWith(@"\\"))
                {
                    UNCPath = UNCPath.Trim();
                }
                ErrorMessage = string.Empty;
                string serverName = UNCPath?.Trim(), strDrive = string.Empty;
                string strUsername = Username?.Trim(), strPassword = Password;

                #region Check Server Name:
                server = serverName;

                // Example: "\\srv01\share\dir" loses the leading \\ to give "srv01\share\dir",
                // then is cut at the first backslash to give "srv01". "srv01\share" without \\
                // also gives "srv01".
                if (serverName != null && serverName.StartsWith(@"\\"))
                    server = server.Substring(server.IndexOf(@"\\") + 2).Trim();
                if (server != null && server.Contains(@"\"))
                {
                    server = server.Substring(0, server.IndexOf(@"\")).Trim();
                }
                #endregion
                #region Check for backup Path vs verify network folder:
                // Example: "\\srv\share" gives ["srv", "share"] with length 2, which later decides
                // which save routine runs; a null path gives null.
                string[] uncArrayStr = UNCPath?.Trim(new char[] { '\\' })?.Split('\\');
                if (isNewValidation)
                {
                    // On failure ValidateInput has already set ErrorMessage; only button, progress
                    // and focus state are restored here.
                    if (!ValidateInput(UNCPath, Username, Password))
                    {
                        IsProgressVisible = false;
                        IsValidateBtnEnabled = true;
                        IsNetworkDetailsPopupEnabled = true;

                        if (string.IsNullOrEmpty(UNCPath?.Trim()) && string.IsNullOrEmpty(Username?.Trim()) && string.IsNullOrEmpty(Password?.Trim()))
                            IsResetBtnEnabled = false;
                        else
                            IsResetBtnEnabled = true;

                        // The field to focus is found by checking, ignoring case, whether the
                        // error text contains the localized username or password label text;
                        // otherwise the path box is focused.
                        if (ErrorMessage.ToLowerInvariant().Contains(LocalizationUtility.GetLocalizationString("LBLPROXYUSERNAME").ToLowerInvariant()))
                            FocusUserName?.Invoke();
                        else if (ErrorMessage.ToLowerInvariant().Contains(LocalizationUtility.GetLocalizationString("LBLPASSWORD").ToLowerInvariant()))
                            FocusPassword?.Invoke();
                        else
                            FocusUncPath?.Invoke();

                        return;
                    }
                    else
                    {
                        // Both buttons are disabled and progress shown until the ping ends, since
                        // the loop below keeps the UI live.
                        IsResetBtnEnabled = IsValidateBtnEnabled = false;
                        IsProgressVisible = true;

                        bool ping = false;
                        // The ping runs on a worker thread while this UI thread polls every 100 ms
                        // and pumps Windows messages with DoEvents, so the popup stays responsive
                        // and can notice an abort.
                        thread = new Thread(() =>
                        {
                            ping = objUtil.PingDrive(server);
                        });
                        thread.Start();

                        while (thread.IsAlive)
                        {
                            // The marker file is written by AbortValidation; seeing it closes the
                            // popup and leaves without reading the ping result.
                            if (File.Exists(objUtil.APPDATA_PATH + IBCOMMON + "\\" + "MapTrmn.txt"))
                            {
                                objUtil.Write_UITrace("NetworkPathBrowser: Constants.MapTerminationFile File Exists terminating thread");

                                closed = true;
                                CloseNetworkPopup?.Invoke();
                                return;
                            }
                            Thread.Sleep(100);
                            System.Windows.Forms.Application.DoEvents();
                        }

                        if (closed)
                            return;
                        if (!ping)
                        {
                            // The error names the trimmed path the user entered, not just the
                            // extracted host.
                            ErrorMessage = string.Format(LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_CONNECT_PATH"), serverName);
                            objUtil.Write_UITrace("VerifyNetworkWindowViewModel.ValidateCommandExecute: ping returned false for server: " + UNCPath);
                            IsProgressVisible = false;
                            IsValidateBtnEnabled = true;
                            IsNetworkDetailsPopupEnabled = true;

                            if (string.IsNullOrEmpty(UNCPath) && string.IsNullOrEmpty(Username.Trim()) && string.IsNullOrEmpty(Password.Trim()))
                                IsResetBtnEnabled = false;
                            else
                                IsResetBtnEnabled = true;
                            return;
                        }
                    }
                }
                else
                {
                    // An existing path skips the format check and ping; only the credentials are
                    // checked, with the same rules and messages as ValidateInput.
                    bool bValidated = true;
                    if (string.IsNullOrEmpty(strUsername) || strUsername == "domain\\username")
                    {
                        IsProgressVisible = false;
                        ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_USERNAME");
                        bValidated = false;
                    }
                    else if (string.IsNullOrEmpty(strUsername?.Trim()))
                    {
                        IsProgressVisible = false;
                        ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_CORRECT_USERNAME");
                        bValidated = false;
                    }
                    else if (string.IsNullOrEmpty(strPassword))
                    {
                        IsProgressVisible = false;
                        ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_PASSWORD");
                        bValidated = false;
                    }
                    else if (string.IsNullOrEmpty(strPassword?.Trim()))
                    {
                        IsProgressVisible = false;
                        ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_CORRECT_PASSWORD");
                        bValidated = false;
                    }

                    if(!bValidated)
                    {
                        IsProgressVisible = false;
                        IsValidateBtnEnabled = true;
                        IsNetworkDetailsPopupEnabled = true;
                        if(ErrorMessage.ToLowerInvariant().Contains(LocalizationUtility.GetLocalizationString("LBLPROXYUSERNAME").ToLowerInvariant()))
                            FocusUserName?.Invoke();
                        else if(ErrorMessage.ToLowerInvariant().Contains(LocalizationUtility.GetLocalizationString("LBLPASSWORD").ToLowerInvariant()))
                            FocusPassword?.Invoke();
                        else
                            FocusUncPath?.Invoke();
                        return;
                    }
                    // Passing input locks both buttons and shows progress before the connection
                    // attempt.
                    IsResetBtnEnabled = IsValidateBtnEnabled = false;
                    IsProgressVisible = true;
                }
                #endregion

                objUtil.Write_UITrace("VerifyNetworkWindowViewModel.ValidateCommandExecute: ping returned true for server: " + UNCPath);

                #region Check network-use:
                server = @"\\" + server;
                bool CheckNetUseResult = false;

                // The connection attempt runs on a worker thread. The lambda writes the captured
                // listError and newUncPath through ref, so the UI thread reads them only after the
                // loop below sees the thread end.
                loadThread = new Thread(()  =>
                {
                    CheckNetUseResult = ViewModels.Utility.CheckMapDrive.ConnectToUNCPath(UNCPath, strUsername, strPassword, objUtil, ref listError, ref newUncPath, 1);
                });

                loadThread.Start();

                // The same 100 ms poll and message pump as the ping wait; here the marker file
                // breaks out of the loop and the closed check below returns.
                while (loadThread.IsAlive)
                {
                    if (File.Exists(objUtil.APPDATA_PATH + IBCOMMON + "\\" + "MapTrmn.txt"))
                    {
                        objUtil.Write_UITrace("NetworkPathBrowser: Constants.MapTerminationFile File Exists terminating thread");

                        closed = true;
                        CloseNetworkPopup?.Invoke();
                        System.Windows.Forms.Application.DoEvents();

                        break;
                    }
                    Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                }

                if (closed)
                {
                    return;
                }

                if (CheckNetUseResult)
                {
                    objUtil.Write_UITrace("VerifyNetworkWindowViewModel.ValidateCommandExecute: CheckNetUse returned true for server: " + UNCPath);
                    #region Net Use True
                    // The path returned by the connection call is stored both on the Util object
                    // and in the static strNewUNC for later readers.
                    objUtil.newPathUNC = newUncPath;
                    strNewUNC = newUncPath;
                    objUtil.Write_UITrace("Connected to the server: " + serverName);
                    // A new path with at least a server and a share is saved here as "IP"; if the
                    // connection returned a different path, that one is also saved as "IP2". Only
                    // "IP" entries are added to UncPath.txt. Other cases go through
                    // NetworkWindowViewModel's save with the "Network" type.
                    if (uncArrayStr.Length >= 2 && isNewValidation)
                    {
                        SaveMapDetails(UNCPath, strUsername, strPassword, "IP");

                        if (UNCPath != strNewUNC)
                        {
                            SaveMapDetails(strNewUNC, strUsername, strPassword, "IP2");
                        }
                    }
                    else
                    {
                        ViewModels.FolderSelection.NetworkWindowViewModel objNetworkViewModel = new ViewModels.FolderSelection.NetworkWindowViewModel();
                        objNetworkViewModel.SaveMapDetails(UNCPath, Username, password, "Network", false);
                    }
                    // The trimmed username and the validated password are written back to the
                    // bound properties before the popup closes.
                    Username = strUsername;
                    Password = strPassword;
                    UNCPath = UNCPath;
                    // Invoked without a null check, so a handler must be attached; true marks a
                    // successful close, false a failed attempt.
                    UpdateClosedStatus(true);
                    CloseNetworkPopup?.Invoke();
                    #endregion
                }
                else
                {
                    objUtil.Write_UITrace("VerifyNetworkWindowViewModel.ValidateCommandExecute: CheckNetUse returned false for server: " + UNCPath);
                    #region NetUse False
                    // GetErrorByPriority picks the one message to show from the errors the
                    // connection attempt collected.
                    var ErrorMSG = objUtil.GetErrorByPriority(listError); // Get Priority Error message.
                    objUtil.Write_UITrace("Could not connect to the server: " + serverName);
                    objUtil.Write_UITrace("Error: " + ErrorMSG);
                    IsProgressVisible = false;
                    IsValidateBtnEnabled = true;
                    IsNetworkDetailsPopupEnabled = true;

                    if (string.IsNullOrEmpty(UNCPath?.Trim()) && string.IsNullOrEmpty(Username?.Trim()) && string.IsNullOrEmpty(Password?.Trim()))
                        IsResetBtnEnabled = false;
                    else
                        IsResetBtnEnabled = true;

                    ErrorMessage = ErrorMSG;
                    UpdateClosedStatus(false);
                    // The path box gets focus unless the message mentions the username label; in
                    // that case focus is left unchanged.
                    if (!ErrorMessage.ToLowerInvariant().Contains(LocalizationUtility.GetLocalizationString("LBLPROXYUSERNAME").ToLowerInvariant()))
                        FocusUncPath?.Invoke();
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace("Error in VerifyNetworkPathWindowViewModel.ValidateCommandExecute: " + ex.ToString());
            }
        }

        /// <summary>
        /// Checks run in a fixed order: empty path, path format, length, share part, username, then
        /// password. The first failure shows a localized message, hides progress and returns false;
        /// an exception is traced and also returns false.
        /// </summary>
        private bool ValidateInput(string serverName, string strUsername, string strPassword)
        {
            try
            {
                //double check UNC Path again
                if (string.IsNullOrEmpty(serverName))
                {
                    IsProgressVisible = false;
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_UNC_PATH");
                    return false;
                }
                if (!string.IsNullOrEmpty(UNCPath))
                {
                    // The path must start with \\, then a host of letters, digits, dots,
                    // underscores or hyphens, then a backslash and segments without / : * ? < > |
                    // or line breaks. Example: "\\srv-1\share\dir" passes; "\\srv 1\share" and
                    // "//srv/share" fail.
                    string strValidUNCPath = @"^\\\\[a-zA-Z0-9._-]+\\(?:[^\\/:*?<>|\r\n]+\\)*[^\\/:*?<>|\r\n]*$";
                    bool validUNC = Regex.IsMatch(UNCPath, strValidUNCPath);
                    if (!validUNC)
                    {
                        IsProgressVisible = false;
                        ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_CHECK_UNC_FORMAT");
                        return validUNC;
                    }
                }

                // validation for the length of network path
                if (UNCPath.Length > 200)
                {
                    IsProgressVisible = false;
                    objUtil.Write_UITrace("Selected network Path length is too long.The fully qualified file name must be less than 200 characters.");
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_NETWORK_TOO_LONG");
                    return false;
                }
                
                // The regex guarantees a leading \\, so Substring(2) removes it. Example: "\\srv\"
                // passes the regex with an empty last segment, but "srv\" ends with a backslash
                // and is rejected below.
                string UncPath = serverName.Substring(2);
                if (!UncPath.Contains(@"\"))
                {
                    IsProgressVisible = false;
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_CHECK_UNC_FORMAT");
                    return false;
                }
                else if (UncPath.EndsWith(@"\"))
                {
                    IsProgressVisible = false;
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_CHECK_UNC_FORMAT");
                    return false;
                }

                //double check username
                if (string.IsNullOrEmpty(strUsername) || strUsername == "domain\\username")
                {
                    IsProgressVisible = false;
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_USERNAME");
                    return false;
                }
                else if (string.IsNullOrEmpty(strUsername?.Trim()))
                {
                    IsProgressVisible = false;
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_CORRECT_USERNAME");
                    return false;
                }
                //Double check password
                if (string.IsNullOrEmpty(strPassword))
                {
                    IsProgressVisible = false;
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_PASSWORD");
                    return false;
                }
                else if (string.IsNullOrEmpty(strPassword?.Trim()))
                {
                    IsProgressVisible = false;
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_CORRECT_PASSWORD");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace("Error in NetworkPathForBrowser.ValidateInput: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Clears the path, selection, username, password box and error. It returns to drop-down
        /// mode when more than one saved path exists but never hides the drop-down, and disables
        /// Reset because every field is now empty.
        /// </summary>
        private void ResetCommandExecute(object o)
        {
            try
            {
                UNCPath = string.Empty;
                UncPathSelected = string.Empty;
                Username = string.Empty;
                // An empty string, not null, is sent so the view's password box is cleared through
                // its handler.
                OnVerifypswdPathChanged(this, string.Empty);
                ErrorMessage = string.Empty;
                if (UncPaths != null && UncPaths.Count > 1)
                {
                    IsComboPathVisible = true;
                    IsUncTextBoxVisible = false;
                }
                ClearComboBoxSelectedItem();
                IsResetBtnEnabled = false;
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace("Error in NetworkPathForBrowser.btnReset_Click: " + ex.ToString());
            }
        }

        /// <summary>
        /// Switches from the drop-down to the text box, seeded with the selected path so it can be
        /// edited as free text.
        /// </summary>
        private void EditUNCPathCommandExecute(object o)
        {
            try
            {
                IsUncTextBoxVisible = true;
                IsComboPathVisible = false;
                UNCPath = UncPathSelected;
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace("Error in NetworkPathForBrowser.EditUNCPathCommandExecute: " + ex.ToString());
            }
        }

        /// <summary>
        /// Finds the first UNCIMDet.txt line with drive \\ whose unc equals the current selection,
        /// fills Username and sends the decrypted password to the view. With no match, the fields
        /// keep their values.
        /// </summary>
        public void SelectedIndexChanged()
        {
            try
            {
                Util.CurrentUser(objUtil.APPDATA_PATH);
                XmlReader xmlReader = null;
                string _dValue = string.Empty;
                // The common folder name is read again from resources under the same key the
                // constructor uses.
                string IDR_settings_common = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
                if (System.IO.File.Exists(objUtil.APPDATA_PATH + IDR_settings_common + "\\UNCIMDet.txt"))
                {
                    objUtil.Read_File(objUtil.APPDATA_PATH + IDR_settings_common + "\\", "UNCIMDet.txt", ref _dValue);

                    foreach (string xml in _dValue.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (xml.Contains("drive"))
                        {
                            xmlReader = XmlReader.Create(new StringReader(xml));
                            xmlReader.Read();
                            string unc = xmlReader.GetAttribute("unc").Trim();
                            string drive;
                            drive = xmlReader.GetAttribute("drive").Trim();
                            // To resolve QC - 2531 IP, TS, CD backup path and INS mapping auto gets listed while edit the path.
                            if (drive.Trim() == @"\\" && unc == UncPathSelected)
                            {
                                // Username and password are read only from the matching entry, and
                                // the stored password is decrypted before the view sees it.
                                Username = xmlReader.GetAttribute("username").Trim();
                                var password = xmlReader.GetAttribute("password").Trim();
                                password = IDComponent.Utility.Util.DecryptPwd(password);
                                OnVerifypswdPathChanged(this, password);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace($"Error in VerifyNetworkPathWindowViewModel.ippathcomboBox_SelectedIndexChanged: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reduces the path to \\server\share or \\server and puts it first in UNCIMDet.txt marked
        /// currentuse 1. It keeps every other entry marked 0 and, for "IP", adds the share to
        /// UncPath.txt. Failures are only traced.
        /// </summary>
        private void SaveMapDetails(string serverName, string strUsername, string strPassword, string driveType)
        {
            Util.CurrentUser(objUtil.APPDATA_PATH);
            objUtil.Write_UITrace("Saving Map Drive Details");
            string FilePath = string.Empty;
            string uncPathFilePath = string.Empty;
            string pwd = string.Empty;
            string oldXML = string.Empty;
            string unListedxmls = string.Empty;
            string uncPathFile = string.Empty;
            try
            {
                // Example: "\\srv\share\dir" splits to ["srv", "share", "dir"] and becomes
                // "\\srv\share" with drive value \\; "\\srv" becomes "\\srv" with drive value *.
                var uncItem = serverName.Trim(new char[] { '\\' }).Split(new char[] { '\\' });
                string strDriveValue = "";
                if (uncItem.Length > 1)
                {
                    serverName = "\\\\" + uncItem[0] + "\\" + uncItem[1];
                    strDriveValue = "\\\\";
                }
                else
                {
                        serverName = "\\\\" + uncItem[0];
                        strDriveValue = "*";
                }
                // Only the encrypted form is stored; SelectedIndexChanged decrypts it when an
                // entry is picked.
                pwd = IDComponent.Utility.Util.EncryptPwd(strPassword);
                // The new entry is written first with currentuse 1. The password is encrypted
                // before it is stored. Each value is escaped on its own, so the stored lines can
                // be read back with XmlReader.
                unListedxmls = "<item drive=\"" + strDriveValue + "\" unc=\"" + DirectoryHelper.EscapeAttribute(serverName) + "\" username=\"" + DirectoryHelper.EscapeAttribute(strUsername) + "\" password=\"" + pwd + "\"" + " currentuse=\"1\"/>";
                FilePath = objUtil.APPDATA_PATH + IBCOMMON + "\\" + "UNCIMDet.txt";
                uncPathFilePath = objUtil.APPDATA_PATH + IBCOMMON + "\\" + "UncPath.txt";
                // Both files are read here and fully rewritten below; each is deleted only just
                // before it is written, so an error in between leaves the earlier entries.
                if (System.IO.File.Exists(FilePath))
                {
                    objUtil.Write_UITrace("NetworkPathForBrowser.SaveMapDetails: Deleting file: " + FilePath);
                    // UncPath.txt is read only when UNCIMDet.txt exists; otherwise both start
                    // empty and the old UncPath.txt content is replaced by this save alone.
                    objUtil.Read_File(objUtil.APPDATA_PATH + IBCOMMON + "\\", "UNCIMDet.txt", ref oldXML);
                    objUtil.Read_File(objUtil.APPDATA_PATH + IBCOMMON + "\\", "UncPath.txt", ref uncPathFile);
                }
                string[] gridItemValues = oldXML.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                List<string> UNCItemList = new List<string>(uncPathFile.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
                // To make sure that whenever a new path is added, it gets appended for maintaining the currently removable drive status  
                string[] newPathValue = (serverName.Trim(new char[] { '\\' }).Trim(new char[] { '/' }))?.Split('\\');
                // Example: "\\srv\share" trimmed and split gives ["srv", "share"], so newPath is
                // "\\srv\share".
                string newPath = "\\\\" + newPathValue[0] + "\\" + newPathValue[1];
                // Only the "IP" type adds to UncPath.txt, with a trailing backslash and a
                // case-insensitive duplicate check: "\\srv\share" is stored as "\\srv\share\"
                // once.
                if (driveType == "IP")
                {
                    if (!UNCItemList.Contains(newPath.EndsWith("\\") ? newPath : newPath + "\\", StringComparer.OrdinalIgnoreCase))
                    {
                        UNCItemList.Add(newPath.EndsWith("\\") ? newPath : newPath + "\\");
                    }
                }
                // UncPath.txt is rewritten as one semicolon-joined line, in the Unicode encoding
                // used for both files.
                IDComponent.Utility.Util.DeleteFileEx(uncPathFilePath);
                objUtil.WriteFile_Append(objUtil.APPDATA_PATH + IBCOMMON + "\\", "UncPath.txt", string.Join(";", UNCItemList), new System.Text.UnicodeEncoding(), false);
                foreach (string gridItemValue in gridItemValues)
                {
                    if (gridItemValue.Contains("drive"))
                    {
                        XmlReader xmlReader = XmlReader.Create(new StringReader(gridItemValue));
                        xmlReader.Read();
                        // Any old entry for the same normalized server and share is dropped, so
                        // each path appears once. All other entries are kept but marked currentuse
                        // 0, a missing attribute written back empty.
                        if (xmlReader.GetAttribute("unc")?.Trim() != serverName)
                        {
                            // The old password text is copied back as stored, so it keeps its
                            // encrypted form.
                            string oldXMLs = "<item drive=\"" + DirectoryHelper.EscapeAttribute(xmlReader.GetAttribute("drive")?.Trim()) + "\" unc=\"" + DirectoryHelper.EscapeAttribute(xmlReader.GetAttribute("unc")?.Trim()) + "\" username=\"" + DirectoryHelper.EscapeAttribute(xmlReader.GetAttribute("username")?.Trim()) + "\" password=\"" + DirectoryHelper.EscapeAttribute(xmlReader.GetAttribute("password")?.Trim()) + "\"" + " currentuse=\"0\"/>";
                            unListedxmls += Environment.NewLine + oldXMLs;
                        }
                    }
                }
                // UNCIMDet.txt is replaced with the new entry first, followed by the kept older
                // entries, one per line.
                IDComponent.Utility.Util.DeleteFileEx(FilePath);
                objUtil.WriteFile_Append(objUtil.APPDATA_PATH + IBCOMMON + "\\", "UNCIMDet.txt", unListedxmls, new System.Text.UnicodeEncoding(), false);
                objUtil.Write_UITrace("NetworkPathBroswer.SaveMapDetails: Saving details to file " + FilePath);
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace("Error in NetworkPathForBrowser.SaveMapDetails: " + ex.ToString());
            }
        }

        /// <summary>
        /// Lets the view stop a running validation. It sets closed, writes the marker file that
        /// both wait loops in ValidateCommandExecute poll for, and then aborts whichever worker
        /// threads are still running.
        /// </summary>
        internal void AbortValidation()
        {
            try
            {
                closed = true;
                // Writing the marker before aborting means a wait loop still running will also see
                // it and close the popup.
                IDComponent.Utility.SecureFile.WriteAllText(objUtil.APPDATA_PATH + IBCOMMON + "\\" + "MapTrmn.txt", "3");
                if (loadThread != null && loadThread.IsAlive)
                    loadThread.Abort();
                if (thread != null && thread.IsAlive)
                    thread.Abort();
            }
            catch (Exception ex)
            {
                objUtil.Write_UITrace("Error in NetworkPathForBrowser.AbortValidation: " + ex.ToString());
            }
        }
    }
}
