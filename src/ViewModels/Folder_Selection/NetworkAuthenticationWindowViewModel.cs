/*
 * Collects a username and password for a network server and tries to connect to it on a worker
 * thread while the UI thread keeps pumping messages. The constructor clears any leftover marker
 * file. Validate checks the inputs, reduces the server path to its host root and starts the
 * worker. It then polls the worker every 100 ms. Cancel aborts the worker, writes the marker file
 * and sets closed, which makes the polling loop stop without reporting. On success the new UNC
 * path goes into ObjUtil, both events fire with true and the map details are saved; on failure the
 * error is shown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using GarviNix.AppResource;
using GarviNix.Utility;
using LanvaRen.ViewModels.BaseViewModels;
using LanvaRen.ViewModels.Commands;
using LanvaRen.ViewModels.FolderSelection;
using LanvaRen.ViewModels.Utility;
using System.IO;
using System.Windows.Controls;

namespace LanvaRen.ViewModels.Folder_Selection
{
    public class NetworkAuthenticationWindowViewModel : BaseViewModel
    {
        private RelayCommand validate;
        /// <summary>
        /// Worker that runs the connection attempt; CloseWindow aborts it only while it is still
        /// alive.
        /// </summary>
        private Thread loadThread;
        /// <summary>
        /// Set by CloseWindow, even when no worker is running, so an in-progress validation returns
        /// without touching the result or raising events.
        /// </summary>
        private bool closed;
        bool _validateButtonEnabled = true;
        bool _networkCredentialsEnabled = true;
        private bool _isLoadingVisible;
        private string errorMesg;
        private string username;
        /// <summary>
        /// Raised with true after a successful connection, or from the exception path with the
        /// value of connected.
        /// </summary>
        public delegate void NetworkWindowAuthenticationClose(bool iSsuccess);


        public event NetworkWindowAuthenticationClose NetworkWindowAuthentication;

        /// <summary>
        /// Raised only on success, with true, before NetworkWindowAuthentication.
        /// </summary>
        public event Action<bool> updateSuccess;

        public string ValidateSuccess { get; set; }
        public RelayCommand ValidateCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public bool IsLoadingVisible
        {
            get => _isLoadingVisible;
            set => SetProperty(ref _isLoadingVisible, value);
        }
        public bool ValidateButtonEnabled
        {
            get => _validateButtonEnabled;
            set => SetProperty(ref _validateButtonEnabled, value);
        }
        public bool NetworkCredentialsEnabled
        {
            get => _networkCredentialsEnabled;
            set => SetProperty(ref _networkCredentialsEnabled, value);
        }
        public event Action FocusUserName, FocusPassword;
        public string ErrorMesg
        {
            get => errorMesg;
            set
            {
                errorMesg = value;
                RaisePropertyChanged("ErrorMesg");
            }
        }

        public string Username
        {
            get => username;
            set
            {
                // Any change to the username, including the trim inside validation, clears the
                // previous error text.
                ErrorMesg = string.Empty;
                username = value;
                RaisePropertyChanged("Username");
            }
        }
        public string strserverName { get; set; }
        public NetworkAuthenticationWindowViewModel(string serverName)
        {
            strserverName = serverName;
            IBCOMMON = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            ValidateCommand = new RelayCommand((o) =>
            {
                VaildateCredentials(o);

            }, (o) => { return true; });

            CancelCommand = new RelayCommand((o) =>
            {
                CloseWindow(o);
            }, (o) => { return true; });

            // Removes a stale marker file so that the first validation's polling loop does not
            // stop at once.
            if (File.Exists(ObjUtil.APPDATA_PATH + IBCOMMON + "\\MapTrmn.txt"))
            {
                SecureFile.Delete(ObjUtil.APPDATA_PATH + IBCOMMON + "\\MapTrmn.txt");
            }
        }

        private void CloseWindow(object parameter)
        {
            try
            {
                if (loadThread != null && loadThread.IsAlive)
                {
                    // The marker tells the polling loop in VaildateCredentials to stop waiting;
                    // once the aborted worker has ended that loop on its own, closed (set below)
                    // keeps it from reading a result the worker never set.
                    loadThread.Abort();
                    // Pumps pending messages after the abort, before the marker is written.
                    System.Windows.Forms.Application.DoEvents();
                    SecureFile.WriteAllText(ObjUtil.APPDATA_PATH + IBCOMMON + "\\MapTrmn.txt", "3");
                }
                closed = true;
                // The window is closed only when the command parameter is a Window; otherwise only
                // the flag and marker take effect.
                if (parameter is Window o)
                    o.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Expects the PasswordBox as parameter; null does nothing. Any other type fails the cast,
        /// and the catch then raises NetworkWindowAuthentication with false.
        /// </summary>
        private void VaildateCredentials(object obj)
        {
            bool connected = false, notified = false;
            try
            {
                if (obj != null)
                {
                    // The controls are disabled for the attempt, and every early return below
                    // re-enables them.
                    ValidateButtonEnabled = false;
                    bool cancelled = false;
                    ErrorMesg = string.Empty;
                    IsLoadingVisible = true;
                    NetworkCredentialsEnabled = false;
                    Username = Username?.Trim();
                    string password = ((PasswordBox)obj).Password;
                    if (string.IsNullOrEmpty(Username) || Username == "domain\\username")
                    {
                        ErrorMesg = "Enter host username.";
                        NetworkCredentialsEnabled = true;
                        IsLoadingVisible = false;
                        ValidateButtonEnabled = true;
                        FocusUserName?.Invoke();
                        return;
                    }
                    if (string.IsNullOrEmpty(Username?.Trim()))
                    {
                        ErrorMesg = "Enter host correct username.";
                        NetworkCredentialsEnabled = true;
                        IsLoadingVisible = false;
                        ValidateButtonEnabled = true;
                        FocusUserName?.Invoke();
                        return;

                    }
                    if (string.IsNullOrEmpty(password))
                    {
                        ErrorMesg = "Enter host password.";
                        NetworkCredentialsEnabled = true;
                        IsLoadingVisible = false;
                        ValidateButtonEnabled = true;
                        FocusPassword?.Invoke();
                        return;
                    }

                    // A whitespace-only password is rejected, but a valid password is passed on
                    // untrimmed.
                    if (string.IsNullOrEmpty(password?.Trim()))
                    {
                        ErrorMesg = "Enter host correct password.";
                        NetworkCredentialsEnabled = true;
                        IsLoadingVisible = false;
                        ValidateButtonEnabled = true;
                        FocusPassword?.Invoke();
                        return;
                    }

                    // Keeps only the host part, e.g. \\fileserv\share\dir becomes
                    // fileserv\share\dir, then fileserv, then \\fileserv. A path shorter than two
                    // characters makes Substring throw, which ends in the catch.
                    var server = strserverName;
                    server = server.Substring(2);
                    if (server.Contains("\\"))
                    {
                        server = server.Substring(0, server.IndexOf("\\"));
                    }
                    server = "\\\\" + server;
                    List<string> listError = new List<string>();
                    string newUncPath = string.Empty;
                    bool result = false;
                    // The lambda captures result, listError and newUncPath. They are read only
                    // after the worker has finished and no cancel or close took place.
                    loadThread = new Thread(() =>
                    {
                        result = CheckMapDrive.ConnectToUNCPath(server, Username, password, ObjUtil, ref listError, ref newUncPath, 1);
                    });
                    loadThread.Start();
                    // Sleeping and calling DoEvents keeps the window responsive, so the Cancel
                    // command can run CloseWindow while this loop is still waiting.
                    while (loadThread.IsAlive)
                    {

                        // The marker written by CloseWindow is the signal to stop waiting for the
                        // worker.
                        if (File.Exists(ObjUtil.APPDATA_PATH + IBCOMMON + "\\MapTrmn.txt"))
                        {
                            ObjUtil.Write_UITrace("CredentialsForNetwork: Constants.MapTerminationFile File Exists terminating thread");
                            cancelled = true;
                            break;
                        }
                        Thread.Sleep(100);
                        System.Windows.Forms.Application.DoEvents();
                    }

                    // After a cancel or close the result is not read and no event is raised.
                    if (cancelled || closed)
                    {
                        Thread.Sleep(100);
                        System.Windows.Forms.Application.DoEvents();
                        return;

                    }
                    if (result)
                    {
                        connected = true;
                        ObjUtil.newPathUNC = newUncPath;
                        IsLoadingVisible = false;
                        ObjUtil.Write_UITrace("Connected to the server: " + newUncPath);
                        // updateSuccess has no null check, so if no handler is attached an
                        // exception goes to the catch. By then connected is true, so listeners
                        // still receive true.
                        updateSuccess.Invoke(true);
                        NetworkWindowAuthentication?.Invoke(true);
                        // Marks the outcome as reported so a later exception, for example from
                        // SaveMapDetails, does not raise the event a second time.
                        notified = true;
                        ValidateButtonEnabled = true;
                        // Saves the full server path as given to the constructor, not the derived
                        // host root.
                        new NetworkWindowViewModel().SaveMapDetails(strserverName, Username, password, "Network", false);
                    }
                    else
                    {
                        // GetErrorByPriority picks the message from the errors the worker
                        // collected.
                        ErrorMesg = ObjUtil.GetErrorByPriority(listError);
                        NetworkCredentialsEnabled = true;
                        ObjUtil.Write_Trace("Could not connect to the server: " + server);
                        ObjUtil.Write_Trace("Error: " + ErrorMesg);
                        IsLoadingVisible = false;
                        ValidateButtonEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends up here; listeners get false unless the connection had
                // already succeeded, and are told only once.
                if (!notified)
                    NetworkWindowAuthentication?.Invoke(connected);
                // Exceptions are logged and not rethrown, so the command never fails for its
                // caller.
                ObjUtil.Write_Trace("Exception occured inside VaildateCredentials: " + ex.Message);
            }
        }

    }
}
