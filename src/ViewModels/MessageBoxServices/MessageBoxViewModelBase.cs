using System;
using System.Windows;
using System.Windows.Input;
using LanvaRen.ViewModels.BaseViewModels;
using LanvaRen.ViewModels.Commands;

namespace LanvaRen.ViewModels.MessageBoxServices
{
    /// <summary>
    /// View model of BriveDorMessageWindow and its popup controls; each command stores the result
    /// that BriveDorMessageBoxForm reads for the popup type and closes the window.
    /// </summary>
    public class MessageBoxViewModelBase : BaseViewModel
    {
        #region Fields
        private string message;
        private string popUpTitle;
        private bool isDoNotShowVisible;
        private bool isChecked;
        private bool isLocateVisible;
        private bool isViewLogVisible;
        #endregion

        public event Action CloseWindowEvent;

        public MessageBoxViewModelBase(string message, string popUpType, string hyperLinkText, string hyperLink, bool showToolTip)
        {
            Message = message;
            PopUpType = popUpType;
            HyperLinkText = hyperLinkText;
            HyperLink = hyperLink;
            ShowToolTip = showToolTip;
            UserDialogResult = PopupResult.CANCEL;
            ClosePopUp = new RelayCommand(o => ClosePopUpExecute(o), o => true);
            CancelCommand = new RelayCommand(o => SetResultAndClose(PopupResult.NO), o => true);
            CloseUpgradeContinuePopUp = new RelayCommand(o => SetResultAndClose(o as string == "true" ? PopupResult.Upgrade : PopupResult.Continue), o => true);
            Locate = new RelayCommand(o => SetResultAndClose(PopupResult.Locate), o => true);
            ViewLog = new RelayCommand(o => SetResultAndClose(PopupResult.VIEWLOG), o => true);
        }

        #region Properties
        public string Message
        {
            get { return message; }
            set { SetProperty(ref message, value); }
        }

        /// <summary>
        /// The PopupType name that chooses the popup control shown by BriveDorMessageWindow.
        /// </summary>
        public string PopUpType { get; }

        public string PopUpTitle
        {
            get { return popUpTitle; }
            set { SetProperty(ref popUpTitle, value); }
        }

        public string HyperLinkText { get; }

        public string HyperLink { get; }

        public bool IsHyperLinkVisible
        {
            get { return !string.IsNullOrEmpty(HyperLink); }
        }

        public bool ShowToolTip { get; }

        public bool IsDoNotShowVisible
        {
            get { return isDoNotShowVisible; }
            set { SetProperty(ref isDoNotShowVisible, value); }
        }

        /// <summary>
        /// State of the "do not show this window again" check box.
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value); }
        }

        public bool IsLocateVisible
        {
            get { return isLocateVisible; }
            set { SetProperty(ref isLocateVisible, value); }
        }

        public bool IsViewLogVisible
        {
            get { return isViewLogVisible; }
            set { SetProperty(ref isViewLogVisible, value); }
        }

        public Window WindowOwnEr { get; set; }

        /// <summary>
        /// CANCEL until a command sets it, so a popup closed from its title bar reads as cancelled.
        /// </summary>
        public PopupResult UserDialogResult { get; private set; }
        #endregion

        #region Commands
        /// <summary>
        /// "false" cancels (the no-internet popup answers Continue); any other parameter is OK.
        /// </summary>
        public ICommand ClosePopUp { get; }

        /// <summary>
        /// The No answer of the Yes/No/Cancel popup.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// "true" answers Upgrade, "false" Continue.
        /// </summary>
        public ICommand CloseUpgradeContinuePopUp { get; }

        public ICommand Locate { get; }

        public ICommand ViewLog { get; }

        private void ClosePopUpExecute(object parameter)
        {
            if (parameter as string == "false")
            {
                SetResultAndClose(PopUpType == PopupType.PopupForNoInternet.ToString() ? PopupResult.Continue : PopupResult.CANCEL);
            }
            else
            {
                SetResultAndClose(PopupResult.OK);
            }
        }

        private void SetResultAndClose(PopupResult result)
        {
            UserDialogResult = result;
            CloseWindowEvent?.Invoke();
        }
        #endregion
    }
}
