/*
 * Shows a sign-in dialog for a named server and uses a NetworkAuthenticationWindowViewModel built
 * from that name as its data context. The view model reports the outcome through updateSuccess,
 * and the window stores it in Validated for the caller. A separate event asks the window to close,
 * and its argument is not used here. The view model also moves focus between the user name and
 * password fields, and Enter runs its validate command when the validate button state allows it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BriveDorModels;
using LanvaRen.ViewModels.Folder_Selection;
namespace LanvaRen.Views.Windows.NetworkPathBox
{
    /// <summary>
    /// Interaction logic for NetworkAuthenticationWindow.xaml
    /// </summary>
    public partial class NetworkAuthenticationWindow : Window
    {
        public LanvaRen.ViewModels.Folder_Selection.NetworkAuthenticationWindowViewModel networkAuthenticationWindowViewModel;
        /// <summary>
        /// Set only by the view model's updateSuccess event, so it stays false if the dialog closes
        /// without that event.
        /// </summary>
        public bool Validated = false;

        public NetworkAuthenticationWindow(string serverName)
        {
            InitializeComponent();
            networkAuthenticationWindowViewModel = new NetworkAuthenticationWindowViewModel(serverName);
            this.DataContext = networkAuthenticationWindowViewModel;
            networkAuthenticationWindowViewModel.updateSuccess += NetworkAuthenticationWindowViewModel_updateSuccess;
            ((NetworkAuthenticationWindowViewModel)this.DataContext).NetworkWindowAuthentication += NetworkAuthenticationWindow_NetworkWindowAuthentication;
            networkAuthenticationWindowViewModel.FocusUserName += NetworkPathWindowVM_FocusUserName;
            networkAuthenticationWindowViewModel.FocusPassword += NetworkPathWindowVM_FocusPassword;
        }

        private void NetworkPathWindowVM_FocusPassword()
        {
            this.password.Focus();
        }

        private void NetworkPathWindowVM_FocusUserName()
        {
            this.UserName.Focus();
        }

        private void NetworkAuthenticationWindowViewModel_updateSuccess(bool obj)
        {
            Validated = obj;
        }

        private void NetworkAuthenticationWindow_NetworkWindowAuthentication(bool iSsuccess)
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Re-enables a disabled owner so the parent window is usable again once this
                // dialog goes.
                if (this.Owner != null && !this.Owner.IsEnabled)
                {
                    this.Owner.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Editing the password clears any error message left from an earlier attempt.
                networkAuthenticationWindowViewModel.ErrorMesg = string.Empty;
            }
            catch (Exception ex)
            {

            }
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            try
            {
                // Enter validates only when the view model allows it and passes the password
                // control rather than its text. The key is marked handled so the focused control
                // does not also act on it.
                if (e.Key == System.Windows.Input.Key.Return && networkAuthenticationWindowViewModel.ValidateButtonEnabled)
                {
                    networkAuthenticationWindowViewModel.ValidateCommand.Execute(password);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UserName.Focus();
        }
    }
}
