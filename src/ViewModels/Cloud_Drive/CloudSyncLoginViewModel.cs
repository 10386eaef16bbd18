/*
 * Backs a password prompt for the stored user. The constructor reads the user name from the
 * profile settings. ValidateCommand compares the typed password with one decrypted from a per-user
 * text file. On success it raises CloudSyncLoginWindowCloseReceived, while StopCommand raises the
 * parameterless cancel event. When the entry is empty or does not match, ErrorMessage is set to a
 * localized message instead and no event is raised.
 */
using System;
using LanvaRen.ViewModels.BaseViewModels;
using LanvaRen.ViewModels.Commands;
using System.IO;
using IDComponent.Utility;

namespace LanvaRen.ViewModels.Cloud_Drive
{
    public class CloudSyncLoginViewModel : BaseViewModel
    {
        string _errorMessage;
        string strUsername;
        string passwordText;
        public RelayCommand ValidateCommand { get; private set; }
        public RelayCommand StopCommand { get; private set; }
        /// <summary>
        /// Set once in the constructor, and this plain auto-property raises no change notification,
        /// so a bound view will not see later assignments.
        /// </summary>
        public string UserNameText { get; set; }     

        public delegate void CloudSyncLoginWindowOpenHandler(bool status);

        /// <summary>
        /// Raised with true by ValidateCommandExecute once the passwords match; nothing in this
        /// class raises it with false.
        /// </summary>
        public event CloudSyncLoginWindowOpenHandler CloudSyncLoginWindowCloseReceived;
        //  Cancel button event
        public delegate void CloudSyncLoginWindowOpenHandler1();
        public event CloudSyncLoginWindowOpenHandler1 CloudSyncLoginWindowCloseReceived1;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                SetProperty(ref _errorMessage, value, "ErrorMessage");
            }
        }
        public string PasswordText
        {
            get
            {
                return passwordText;
            }
            set
            {
                passwordText = value;
                // Raises PropertyChanged on every set, even when the value is unchanged, unlike
                // ErrorMessage, which goes through SetProperty.
                RaisePropertyChanged("PasswordText");
            }
        }

        Util objUtil;
        public CloudSyncLoginViewModel()
        {

            _errorMessage = string.Empty;
            strUsername = string.Empty;

            // This Util is built from only the two paths; GetPassword uses its APPDATA_PATH, while
            // error logging goes through the inherited ObjUtil.
            objUtil = new Util(AppPath,ExePath);

            ValidateCommand = new RelayCommand(o => ValidateCommandExecute(o), o => true);
            StopCommand = new RelayCommand(o => StopCommandExecute(o), o => true);
            // Reads the UserName key through ReadUserProfile, passing the IBCOMMON folder under
            // AppPath together with the IBWINIDRIVEINI and ELMERAIDRIVE resource values.
            objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref strUsername);

            UserNameText = strUsername;
        }
        void StopCommandExecute(object o)
        {
            try
            {
                CloudSyncLoginWindowCloseReceived1?.Invoke();          
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in CloudSyncLoginViewModel.StopCommandExecute" + ex.Message.ToString());
            }
        }
        string GetPassword()
        {
            try
            {
                string sread = string.Empty;
            
                GlobalType.StructParams strparams = new GlobalType.StructParams();
                // The file is looked for as <app data>\IBCOMMON\<user>\<user>.txt. If it is absent
                // or empty, an empty string is returned, which can never equal the non-empty
                // password that ValidateCommandExecute requires, so verification fails.
                if (File.Exists(objUtil.APPDATA_PATH + IBCOMMON + "\\" + strUsername + "\\" + strUsername + ".txt"))
                {
                    objUtil.Read_File(objUtil.APPDATA_PATH + IBCOMMON + "\\" + strUsername.Trim() + "\\", strUsername + ".txt", ref sread);
                    if (!string.IsNullOrEmpty(sread))
                    {
                        strparams.sPassword = Util.DecryptPwd(sread);
                        return strparams.sPassword;
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Any exception also yields an empty string, so a read error shows up to the user
                // as a failed verification.
                ObjUtil.Write_UITrace("Error in CloudSyncLoginViewModel.GetPassword" + ex.Message.ToString());
                return string.Empty;
            }
        }
        void ValidateCommandExecute(object o)
        {
            try
            {
                // Checked first, so an empty entry gets its own message and the password file is
                // never read.
                if (String.IsNullOrEmpty(PasswordText))
                {
                    ErrorMessage = LanvaRen.ViewModels.Utility.LocalizationUtility.GetLocalizedMessage("MSG_ENTER_PWD");
                    return;
                }
                string strPwd = GetPassword();

                // String != is an ordinal, case-sensitive comparison, so "Abc" and "abc" do not
                // match.
                if (PasswordText != strPwd)
                {
                    ErrorMessage = LanvaRen.ViewModels.Utility.LocalizationUtility.GetLocalizedMessage("MSG_VERIF_FAILED");
                    return;
                }
                CloudSyncLoginWindowCloseReceived?.Invoke(true);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in CloudSyncLoginViewModel.ValidateCommandExecute" + ex.Message.ToString());
            }
        }

    }
}
