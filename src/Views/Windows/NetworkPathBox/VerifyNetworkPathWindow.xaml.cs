/*
 * Runs a dialog for entering a UNC path, user name and password, backed by a
 * VerifyNetworkPathWindowViewModel built from the new-drive flag and the path. The constructor
 * hooks the view model's events for focus moves, password updates, clearing the path combo, status
 * updates and closing. Only then does it call NetworkPath_Load, so anything that load raises
 * reaches these handlers. Edits to the path, user name and password fields clear the error message
 * and recompute whether Reset is enabled, which holds while any of the three has content. The
 * password lives in a password box and a plain text copy, and isEyeVisible keeps them in step one
 * way at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanvaRen.ViewModels.Folder_Selection;

namespace LanvaRen.Views.Windows.NetworkPathBox
{
    /// <summary>
    /// Interaction logic for VerifyNetworkPathWindow.xaml
    /// </summary>
    public partial class VerifyNetworkPathWindow : Window
    {
        public VerifyNetworkPathWindowViewModel VerifyNetworkPathWindowVM;
        /// <summary>
        /// The outcome the caller reads, set by the view model's UpdateClosedStatus event.
        /// </summary>
        public bool status = false;
        public bool isEyeVisible = false;

        public VerifyNetworkPathWindow(bool newDrive = false, string uncPath="")
        {

            InitializeComponent();

            VerifyNetworkPathWindowVM = new VerifyNetworkPathWindowViewModel(newDrive, uncPath);
            this.DataContext = VerifyNetworkPathWindowVM;
            VerifyNetworkPathWindowVM.OnVerifypswdPathChanged += VerifyNetworkPathWindowVM_OnVerifypswdPathChanged;
            VerifyNetworkPathWindowVM.CloseNetworkPopup += VerifyNetworkPathWindowVM_CloseNetworkPopup;
            VerifyNetworkPathWindowVM.UpdateClosedStatus += VerifyNetworkPathWindowVM_UpdateClosedStatus;
            VerifyNetworkPathWindowVM.FocusUncPath += VerifyNetworkPathWindowVM_FocusUncPath;
            VerifyNetworkPathWindowVM.ClearComboBoxSelectedItem += VerifyNetworkPathWindowVM_ClearComboBoxSelectedItem;
            VerifyNetworkPathWindowVM.FocusUserName += VerifyNetworkPathWindowVM_FocusUserName;
            VerifyNetworkPathWindowVM.FocusPassword += VerifyNetworkPathWindowVM_FocusPassword;

            VerifyNetworkPathWindowVM.NetworkPath_Load(newDrive, uncPath);
        }

        private void VerifyNetworkPathWindowVM_FocusUncPath()
        {
            txtUncPath.Focus();
        }
        private void VerifyNetworkPathWindowVM_FocusPassword()
        {
            passwordBox.Focus();
        }

        private void VerifyNetworkPathWindowVM_FocusUserName()
        {
            txtUserName.Focus();
        }

        private void VerifyNetworkPathWindowVM_ClearComboBoxSelectedItem()
        {
            // Drops the combo's selection, sets a fixed height on the fifth row of locationGrid,
            // and focuses the typed path box.
            cmbUNCPath.SelectedItem = null;
            locationGrid.RowDefinitions[4].Height = new GridLength(30);
            txtUncPath.Focus();
        }

        private void VerifyNetworkPathWindowVM_UpdateClosedStatus(bool stat)
        {
            status = stat;
            // On a false status the window stays open and focus returns to the user name field.
            if (!stat)
            {
                txtUserName.Focus();
            }
        }

        private void VerifyNetworkPathWindowVM_CloseNetworkPopup()
        {
            this.Close();
            // The owner is re-enabled after Close so the parent window is usable again.
            this.Owner.IsEnabled = true;
        }

        private void VerifyNetworkPathWindowVM_OnVerifypswdPathChanged(object sender, string e)
        {
            // Sets both boxes so they hold the new password whichever of them is shown.
            passwordBox.Password = e;
            passwordVisibleBox.Text = e;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
                VerifyNetworkPathWindowVM.ObjUtil.Write_UITrace("Error in VerifyNetworkPathWindow.Window_MouseDown: " + ex.ToString());
            }
        }


        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation is aborted before closing so the view model stops its work before the
                // window goes.
                VerifyNetworkPathWindowVM.AbortValidation();
                this.Close();
                this.Owner.IsEnabled = true; //This line is required if we have to go back to parent window.
            }
            catch (Exception ex)
            {
                VerifyNetworkPathWindowVM.ObjUtil.Write_UITrace("Error in VerifyNetworkPathWindow.CloseButtonClick: " + ex.ToString());
            }
        }

        private void cmbLocalEncrypt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Guards against selection events that arrive before the constructor has assigned
                // the view model.
                if (VerifyNetworkPathWindowVM != null)
                {
                    // The combo puts the chosen item into its text only after this event, so the
                    // item is handed to the view model before its details are looked up.
                    if (cmbUNCPath.SelectedItem != null)
                        VerifyNetworkPathWindowVM.UncPathSelected = cmbUNCPath.SelectedItem.ToString();
                    // Runs even when nothing is selected, as after ClearComboBoxSelectedItem, and
                    // UncPathSelected is then left as it was.
                    VerifyNetworkPathWindowVM.SelectedIndexChanged();
                }
            }
            catch (Exception ex)
            {
                VerifyNetworkPathWindowVM.ObjUtil.Write_UITrace("Error in VerifyNetworkPathWindow.cmbLocalEncrypt_SelectionChanged: " + ex.ToString());
            }
        }

        private void txtUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                VerifyNetworkPathWindowVM.ErrorMessage = "";
                // Reset is off only when all three fields are empty. A user name of only spaces
                // counts as empty because of Trim, so "  " with no path or password still disables
                // it.
                if (string.IsNullOrEmpty(txtUncPath.Text) && string.IsNullOrEmpty(txtUserName.Text.Trim()) && string.IsNullOrEmpty(passwordBox.Password))
                {
                    VerifyNetworkPathWindowVM.IsResetBtnEnabled = false;
                }
                else
                {
                    VerifyNetworkPathWindowVM.IsResetBtnEnabled = true;
                }
                txtUncPath.CaretIndex = txtUncPath.Text.Length;
            }
            catch (Exception ex)
            {
                VerifyNetworkPathWindowVM.ObjUtil.Write_UITrace("Error in VerifyNetworkPathWindow.txtUserName_TextChanged: " + ex.ToString());
            }
        }

        private void txtUncPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                VerifyNetworkPathWindowVM.ErrorMessage = "";

                if (string.IsNullOrEmpty(txtUncPath.Text) && string.IsNullOrEmpty(txtUserName.Text.Trim()) && string.IsNullOrEmpty(passwordBox.Password))
                {
                    VerifyNetworkPathWindowVM.IsResetBtnEnabled = false;
                }
                else
                {
                    VerifyNetworkPathWindowVM.IsResetBtnEnabled = true;
                }

            }
            catch (Exception ex)
            {
                VerifyNetworkPathWindowVM.ObjUtil.Write_UITrace("Error in VerifyNetworkPathWindow.txtUncPath_TextChanged: " + ex.ToString());
            }
        }

        private void passwordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Copies only while the plain box is hidden; when that box is shown, the change
                // came from it through passwordVisibleBox_TextChanged, so updates run one way and
                // do not bounce back.
                if (!isEyeVisible)
                {
                    passwordVisibleBox.Text = passwordBox.Password;
                }
                VerifyNetworkPathWindowVM.ErrorMessage = "";
                if (string.IsNullOrEmpty(txtUncPath.Text) && string.IsNullOrEmpty(txtUserName.Text.Trim()) && string.IsNullOrEmpty(passwordBox.Password))
                {
                    VerifyNetworkPathWindowVM.IsResetBtnEnabled = false;
                }
                else
                {
                    VerifyNetworkPathWindowVM.IsResetBtnEnabled = true;
                }
            }
            catch (Exception ex)
            {
                VerifyNetworkPathWindowVM.ObjUtil.Write_UITrace("Error in VerifyNetworkPathWindow.passwordBox_PasswordChanged: " + ex.ToString());
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            try
            {
                // Enter validates only while the validate button would be enabled. The typed user
                // name is copied first, the password box control is passed as is, and the key is
                // marked handled so the focused control does not act on it too.
                if (e.Key == System.Windows.Input.Key.Return && (VerifyNetworkPathWindowVM.IsValidateBtnEnabled))
                {
                    VerifyNetworkPathWindowVM.Username = txtUserName.Text;
                    VerifyNetworkPathWindowVM.ValidateCommandExecute(passwordBox);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                VerifyNetworkPathWindowVM.ObjUtil.Write_UITrace("Error in VerifyNetworkPathWindow.Window_PreviewKeyDown: " + ex.ToString());
            }
        }
        private void cmbUNCPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                VerifyNetworkPathWindowVM.ErrorMessage = "";

                ComboBox combo = sender as ComboBox;
                // Text typed into the combo is taken as the chosen path, alongside the picks
                // handled in cmbLocalEncrypt_SelectionChanged.
                VerifyNetworkPathWindowVM.UncPathSelected = combo.Text;
            }
            catch (Exception ex)
            {

            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // When the combo has saved paths, focus starts there. Otherwise it goes to the
                // first of path, user name and password that is still empty in the view model.
                if (cmbUNCPath.Items.Count > 0)
                {
                    cmbUNCPath.Focus();
                    // Queued on the dispatcher so it runs after the load handler finishes, and the
                    // synthetic Tab key press moves focus from the combo to the next control in
                    // tab order.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        KeyEventArgs args = new KeyEventArgs(
                                                            Keyboard.PrimaryDevice,
                                                            PresentationSource.FromVisual(this),
                                                            0,
                                                            Key.Tab);
                        args.RoutedEvent = Keyboard.KeyDownEvent;
                        InputManager.Current.ProcessInput(args);
                    }));
                }
                else if (string.IsNullOrEmpty(VerifyNetworkPathWindowVM.UNCPath))
                {
                    txtUncPath.Focus();

                }
                else if (string.IsNullOrEmpty(VerifyNetworkPathWindowVM.Username))
                {
                    txtUserName.Focus();
                }
                else
                {
                    passwordBox.Focus();
                }
            }
            catch
            {

            }
        }

        private void passwordVisibleBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Feeds the password box only while the plain box is shown, which in turn raises
            // passwordBox_PasswordChanged to refresh the error and Reset state.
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
