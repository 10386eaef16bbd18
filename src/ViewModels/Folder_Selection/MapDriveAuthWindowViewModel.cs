using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using LanvaRen.ViewModels.BaseViewModels;
using LanvaRen.ViewModels.Commands;
using LanvaRen.ViewModels.FolderSelection;
using LanvaRen.ViewModels.Utility;

namespace LanvaRen.ViewModels.Folder_Selection
{
    /// <summary>
    /// Asks for the credentials of a mapped drive's network path, connects to that path and saves
    /// the credentials (UNCIMDet.txt, UncPath.txt) as the other network dialogs do.
    /// </summary>
    public class MapDriveAuthWindowViewModel : BaseViewModel
    {
        #region Fields

        private readonly string driveLetter;
        private string uncPath;
        private Thread loadThread;
        private bool isErrorMessageVisible;
        private bool connectingLabelVisible;
        private string username;
        private string errorMessage;

        #endregion

        #region Events

        public event Action<string> UpdatePassword;
        public event Action<bool> CloseWindow;
        public event Action FocusUserName;
        public event Action FocusPassword;
        public event Action ClearFocus;

        #endregion

        #region Properties

        public RelayCommand AuthenticateCommand { get; set; }

        public bool IsErrorMessageVisible
        {
            get { return isErrorMessageVisible; }
            set { SetProperty(ref isErrorMessageVisible, value); }
        }

        /// <summary>
        /// True while a connection attempt runs; the window turns it off when it closes, which ends
        /// the wait for the attempt.
        /// </summary>
        public bool ConnectingLabelVisible
        {
            get { return connectingLabelVisible; }
            set { SetProperty(ref connectingLabelVisible, value); }
        }

        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }

        #endregion

        #region Constructor

        public MapDriveAuthWindowViewModel(string driveLetter, string uncPath, bool isAdvanceScreen)
        {
            this.driveLetter = driveLetter;
            this.uncPath = uncPath;
            AuthenticateCommand = new RelayCommand(o => AuthenticateCommandExecute(o), o => !ConnectingLabelVisible);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the user name and, through UpdatePassword, the password saved for the path. Without
        /// a path, the path is read from the mapped drive.
        /// </summary>
        public void DiskImageMapDetails_Load()
        {
            try
            {
                if (string.IsNullOrEmpty(uncPath) && !string.IsNullOrEmpty(driveLetter))
                {
                    // A remembered drive that is not connected still reports its remote name.
                    StringBuilder remoteName = new StringBuilder(260);
                    int length = remoteName.Capacity;
                    CheckMapDrive.WNetGetConnection(driveLetter.TrimEnd('\\'), remoteName, ref length);
                    uncPath = remoteName.ToString();
                }
                if (string.IsNullOrEmpty(uncPath))
                    return;

                // Looks up by the full path first, then by the host alone, as the network path
                // window does.
                var mapInfo = ObjUtil.ReadMapInformation("", uncPath, false, true);
                if (mapInfo == null)
                    mapInfo = ObjUtil.ReadMapInformation("", uncPath.Trim(new char[] { '\\' }).Split(new char[] { '\\' })[0], false, true);

                if (mapInfo != null && !string.IsNullOrEmpty(mapInfo.UserName))
                {
                    Username = mapInfo.UserName.Trim();
                    UpdatePassword?.Invoke(mapInfo.Password);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in MapDriveAuthWindowViewModel.DiskImageMapDetails_Load" + ex.Message);
            }
        }

        /// <summary>
        /// parameter is the PasswordBox. Checks the user name and password, connects to the path
        /// on a worker thread, saves the credentials and closes the window; on failure the error
        /// is shown and the window stays open.
        /// </summary>
        public void AuthenticateCommandExecute(object parameter)
        {
            try
            {
                if (parameter == null || ConnectingLabelVisible)
                    return;
                ErrorMessage = string.Empty;
                IsErrorMessageVisible = false;
                string password = ((PasswordBox)parameter).Password;

                #region Check credentials
                if (string.IsNullOrEmpty(Username) || Username.Trim() == "domain\\username")
                {
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_USERNAME");
                    IsErrorMessageVisible = true;
                    FocusUserName?.Invoke();
                    return;
                }
                if (string.IsNullOrEmpty(Username.Trim()))
                {
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_CORRECT_USERNAME");
                    IsErrorMessageVisible = true;
                    FocusUserName?.Invoke();
                    return;
                }
                if (string.IsNullOrEmpty(password))
                {
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_PASSWORD");
                    IsErrorMessageVisible = true;
                    FocusPassword?.Invoke();
                    return;
                }
                // A password of only spaces is rejected, though the untrimmed value is what gets
                // sent.
                if (string.IsNullOrEmpty(password.Trim()))
                {
                    ErrorMessage = LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_ENTER_CORRECT_PASSWORD");
                    IsErrorMessageVisible = true;
                    FocusPassword?.Invoke();
                    return;
                }
                #endregion

                #region Connect
                string strUsername = Username.Trim();
                List<string> listError = new List<string>();
                string newUncPath = string.Empty;
                bool result = false;
                ObjUtil.Write_UITrace("MapDriveAuthWindowViewModel: connecting drive " + driveLetter + " to " + uncPath);
                ClearFocus?.Invoke();
                ConnectingLabelVisible = true;
                // The worker writes result, listError and newUncPath; they are read only after it
                // has ended.
                loadThread = new Thread(() =>
                {
                    result = CheckMapDrive.ConnectToUNCPath(uncPath, strUsername, password, ObjUtil, ref listError, ref newUncPath, 1);
                });
                loadThread.Start();
                // Polls instead of joining so the window keeps processing input while the attempt
                // runs.
                while (loadThread.IsAlive && ConnectingLabelVisible)
                {
                    Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                }
                // The window was closed during the attempt: nothing is saved or shown.
                if (!ConnectingLabelVisible)
                {
                    ObjUtil.Write_UITrace("MapDriveAuthWindowViewModel: window closed while connecting to " + uncPath);
                    return;
                }

                if (result)
                {
                    ObjUtil.newPathUNC = newUncPath;
                    ObjUtil.Write_UITrace("Connected to the server: " + newUncPath);
                    new NetworkWindowViewModel().SaveMapDetails(uncPath, strUsername, password, "Network", false);
                    ConnectingLabelVisible = false;
                    CloseWindow?.Invoke(true);
                }
                else
                {
                    ErrorMessage = ObjUtil.GetErrorByPriority(listError);
                    ObjUtil.Write_Trace("Could not connect to the server: " + uncPath);
                    ObjUtil.Write_Trace("Error: " + ErrorMessage);
                    ConnectingLabelVisible = false;
                    IsErrorMessageVisible = true;
                }
                #endregion
            }
            catch (Exception ex)
            {
                ConnectingLabelVisible = false;
                ObjUtil.Write_UITrace("Error in MapDriveAuthWindowViewModel.AuthenticateCommandExecute" + ex.Message);
            }
        }

        #endregion
    }
}
