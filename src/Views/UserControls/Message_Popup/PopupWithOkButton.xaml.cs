/*
 * Single-button message popup. Alt+O or Escape close it through ClosePopUp with "true", and a help
 * hyperlink opens its URL and then closes the same way. A click on OkButton raises the static
 * PopupClosed event, and when the popup becomes visible it moves focus to OkButton.
 */
using IDComponent.Utility;
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupWithOkButton.xaml
    /// </summary>
    /// 

    public partial class PopupWithOkButton : UserControl
    {
        /// <summary>
        /// Static, so handlers hear a click from any instance, and they receive a null sender.
        /// </summary>
        public static event EventHandler PopupClosed;
        public PopupWithOkButton()
        {
            InitializeComponent();
            Loaded += delegate {
                Keyboard.Focus(this);
            };
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (this.DataContext is MessageBoxViewModelBase)
                {
                    if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.O) || e.Key == Key.Escape)
                    {
                        // Here focus is cleared before the command runs, the reverse of the other
                        // popups.
                        Keyboard.ClearFocus();
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                    }

                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void PopupWithOkButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //To focus on only one button if multiple popup opens
            if (this.IsVisible == true)
            {
                // Deferred with BeginInvoke so Focus is attempted after the current visibility
                // change has been processed.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    OkButton.Focus();

                }));
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {

            // The link opens before the DataContext check and whatever its outcome; only the close
            // step is inside the try.
            Util.OpenHelpUrl(e.Uri.AbsoluteUri);
            try
            {
                if (this.DataContext is MessageBoxViewModelBase)
                {
                    (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                    e.Handled = true;
                }
            }
            catch (Exception)
            {

            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Raising this event is the click's only effect in this handler.
            PopupClosed?.Invoke(null, EventArgs.Empty);
        }
    }
}
