/*
 * Runs a dialog that asks for credentials for a network drive and hands the drive letter and UNC
 * path to a MapDriveAuthWindowViewModel, which does the work. The view model drives the view
 * through events that set the password, move or clear focus, and close the window with a success
 * flag kept in status. Close and focus-clear requests go through the SynchronizationContext
 * captured at load, which is also when the view model's load step runs. A password box and a plain
 * text box hold the same password, and a checkbox decides which one is shown and which one feeds
 * the other.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanvaRen.ViewModels.Folder_Selection;

namespace LanvaRen.Views.Windows.NetworkPathBox
{
    /// <summary>
    /// Interaction logic for MapDriveAuthWindow.xaml
    /// </summary>
    public partial class MapDriveAuthWindow : Window
    {
        /// <summary>
        /// The result for the caller, set from the view model's close event, or false when the
        /// close button is used.
        /// </summary>
        public bool status = false;
        private SynchronizationContext synchronizationContext = null;
        /// <summary>
        /// True while the plain text copy is shown, and it decides which of the two boxes is the
        /// source when either one changes.
        /// </summary>
        private bool isEyeVisible;

        public MapDriveAuthWindow(string sDriveLetter, string sUNCPath, bool isAdvanceScreen = true)
        {
            InitializeComponent();
            this.DataContext = new MapDriveAuthWindowViewModel(sDriveLetter, sUNCPath, isAdvanceScreen);
            ((MapDriveAuthWindowViewModel)this.DataContext).UpdatePassword += MapDriveAuthWindow_UpdatePassword;
            ((MapDriveAuthWindowViewModel)this.DataContext).CloseWindow += MapDriveAuthWindow_CloseWindow;
            ((MapDriveAuthWindowViewModel)this.DataContext).FocusUserName += MapDriveAuthWindow_FocusUserName;
            ((MapDriveAuthWindowViewModel)this.DataContext).FocusPassword += MapDriveAuthWindow_FocusPassword;
            ((MapDriveAuthWindowViewModel)this.DataContext).ClearFocus += MapDriveAuthWindow_FocusClear;
        }
        private void MapDriveAuthWindow_FocusPassword()
        {
            passwordBox.Focus();
        }
        private void MapDriveAuthWindow_FocusClear()
        {
            // Send runs the focus clear synchronously on the thread that owned the context at
            // load, so the request can come from a thread other than the UI one.
            synchronizationContext.Send(x => Keyboard.ClearFocus(), null);
        }

        private void MapDriveAuthWindow_FocusUserName()
        {
            UserNameField.Focus();
        }

        // Window Closing event from ViewModel
        private void MapDriveAuthWindow_CloseWindow(bool isSuccess)
        {
            // The flag is stored before closing so a caller that reads status after the dialog
            // returns sees it, and before Window_Loaded the context is null, so the close is
            // skipped.
            status = isSuccess;
            synchronizationContext?.Send(x => Close(), null);
        }

        // Update Password in UI level
        private void MapDriveAuthWindow_UpdatePassword(string val)
        {
            passwordBox.Password = val;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Captured here rather than in the constructor, where
                // SynchronizationContext.Current may not yet be the dispatcher's, and before the
                // load, so a failing load still lets the view model close the window.
                synchronizationContext = SynchronizationContext.Current;
                ((MapDriveAuthWindowViewModel)this.DataContext).DiskImageMapDetails_Load();
                UserNameField.Focus();
            }
            catch (Exception ex)
            {
                ((MapDriveAuthWindowViewModel)this.DataContext).ObjUtil.Write_UITrace("Error in MapDriveAuthWindow.Window_Loaded: " + ex.Message);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            status = false;
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((MapDriveAuthWindowViewModel)this.DataContext).IsErrorMessageVisible = false;
            ((MapDriveAuthWindowViewModel)this.DataContext).ConnectingLabelVisible = false;
            // Re-enables the owner whatever its current state, so the parent window is usable once
            // this dialog goes.
            if (this.Owner != null)
            {
                this.Owner.IsEnabled = true;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void passwordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Copies only while the plain box is hidden; when that box is shown, the change
                // came from it through the handler below, so edits flow one way at a time.
                if (!isEyeVisible)
                {
                    passwordVisibleBox.Text = passwordBox.Password;
                }
                ((MapDriveAuthWindowViewModel)this.DataContext).IsErrorMessageVisible = false;
            }
            catch (Exception ex)
            {
            }
        }

        private void UserNameField_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ((MapDriveAuthWindowViewModel)this.DataContext).IsErrorMessageVisible = false;
            }
            catch (Exception ex)
            {
            }
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter authenticates only when no connecting label is showing and Cancel does not
                // have focus. The user name is copied from the field first, the password box
                // itself is handed over, and marking the key handled keeps it from reaching other
                // handlers.
                if (e.Key == System.Windows.Input.Key.Return && !(((MapDriveAuthWindowViewModel)this.DataContext).ConnectingLabelVisible) && !CancelButton.IsFocused)
                {
                    ((MapDriveAuthWindowViewModel)this.DataContext).Username = UserNameField.Text;
                    ((MapDriveAuthWindowViewModel)this.DataContext).AuthenticateCommandExecute(passwordBox);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ((MapDriveAuthWindowViewModel)this.DataContext).ObjUtil.Write_UITrace("Error in MapDriveAuthWindow.Window_KeyDown: " + ex.Message);
            }
        }

        private void passwordVisibleBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Feeds the password box only while the plain box is shown, which mirrors the rule in
            // passwordBox_PasswordChanged.
            if (isEyeVisible)
            {
                passwordBox.Password = passwordVisibleBox.Text;
            }
        }

        private void EyeToggle_Click(object sender, RoutedEventArgs e)
        {
            // Shows the plain text copy in place of the password box; the handlers above keep the
            // two in step in the direction of the one shown.
            isEyeVisible = ((CheckBox)sender).IsChecked == true;
            passwordVisibleBox.Visibility = isEyeVisible ? Visibility.Visible : Visibility.Collapsed;
            passwordBox.Visibility = isEyeVisible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
