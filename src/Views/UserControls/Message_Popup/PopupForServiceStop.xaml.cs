/*
 * Popup that both keyboard shortcuts and a timer can close. Alt+O, Escape or Return run ClosePopUp
 * with "true". When the view model's PopUpType names the service-stop kind, the hosting window
 * closes itself after ten seconds.
 */
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupForServiceStop.xaml
    /// </summary>
    public partial class PopupForServiceStop : UserControl
    {
        public PopupForServiceStop()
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
                    // && binds before ||, so this reads (Alt and O) or Escape or Return.
                    if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.O) || e.Key == Key.Escape || e.Key == Key.Return)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                        Keyboard.ClearFocus();
                    }
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Start the asynchronous operation without blocking the UI thread
            StartTimerAndCloseAsync();
        }

        public async Task StartTimerAndCloseAsync()
        {
            // The type is compared as a string against the enum's name, so any other PopUpType
            // value skips the timer entirely.
            if ((DataContext as MessageBoxViewModelBase).PopUpType == PopupType.PopUpforServiceStop.ToString())
            {
                await Task.Delay(10000); // Wait for 10 seconds
                                         // Access the UI thread to close the window
                var windowToClose = Window.GetWindow(this);
                // Window.GetWindow returns null when the control is not inside a Window, and then
                // nothing is closed.
                if (windowToClose != null)
                {
                    // The close goes through the window's Dispatcher so it runs on the thread that
                    // owns the window.
                    await windowToClose.Dispatcher.InvokeAsync(() =>
                    {
                        windowToClose.Close();
                    });
                }
            }
        }
    }
}
