/*
 * Hosts a password prompt whose logic lives in a CloudSyncLoginViewModel, which the constructor
 * creates and sets as the data context. Each change to the password box is pushed into the view
 * model. Enter runs the view model's validate command while the validate button is enabled. The
 * view model ends the dialog through one of two close events, and only the one that carries a
 * status sets _status, the value a caller can read afterwards.
 */
using LanvaRen.ViewModels.Cloud_Drive;
using System;
using System.Windows;
using System.Windows.Input;

namespace LanvaRen.Views.Windows.Cloud_Drive
{
    /// <summary>
    /// Interaction logic for SyncVerifyWindow.xaml
    /// </summary>
    public partial class SyncVerifyWindow : Window
    {
        private CloudSyncLoginViewModel vm;
        /// <summary>
        /// Stays false unless the view model closes the window through the close event that carries
        /// a status.
        /// </summary>
        public bool _status = false;

        public SyncVerifyWindow()
        {
            InitializeComponent();
            passwordBox.Focus();
            vm = new CloudSyncLoginViewModel();
            vm.CloudSyncLoginWindowCloseReceived += Vm_CloudSyncLoginWindowCloseRecieved;
            vm.CloudSyncLoginWindowCloseReceived1 += Vm_CloudSyncLoginWindowCloseReceived1;
            this.DataContext = vm;
        }

        private void Vm_CloudSyncLoginWindowCloseReceived1()
        {
            Close();
        }

        private void Vm_CloudSyncLoginWindowCloseRecieved(bool status)
        {
            this._status = status;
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
            if (this.Owner != null && !this.Owner.IsEnabled)
            {
                this.Owner.IsEnabled = true;
            }
        }

        private void Password_Changed(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CloudSyncLoginViewModel;
            if (model != null)
            {
                // Clears any shown error as soon as the password is edited, then copies the text
                // by hand, since a PasswordBox does not bind its Password.
                model.ErrorMessage = string.Empty;
                var passwordBox = (System.Windows.Controls.PasswordBox)sender;
                model.PasswordText = passwordBox.Password;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter follows the same rule as the validate button, so nothing runs while it is
                // disabled, and handling the key stops it from reaching the focused control.
                if (e.Key == System.Windows.Input.Key.Return && validate_btn.IsEnabled)
                {
                    vm.ValidateCommand.Execute(true);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                vm.ObjUtil.Write_UITrace("Error in SyncVerifyWindow.Window_PreviewKeyDown" + ex.Message.ToString());
            }
        }
    }
}
