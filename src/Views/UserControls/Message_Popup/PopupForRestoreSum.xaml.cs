/*
 * Restore popup driven from the keyboard. Once loaded it takes focus, and each key release is
 * matched against shortcuts that run commands on the MessageBoxViewModelBase bound as DataContext.
 * Alt+L runs Locate and Alt+V runs ViewLog, but only while the view model shows those options.
 * Alt+C, Escape or Return close the popup with "false".
 */
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupForRestoreSum.xaml
    /// </summary>
    public partial class PopupForRestoreSum : UserControl
    {
        MessageBoxViewModelBase messageBoxVM;

        public PopupForRestoreSum()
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
                    messageBoxVM = (MessageBoxViewModelBase)this.DataContext;
                    if (messageBoxVM.IsLocateVisible == true)
                    {
                        // Keyboard.IsKeyDown reads the live keyboard state, so this matches while
                        // Alt and L are still held as some key is released.
                        if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                        {
                            if (Keyboard.IsKeyDown(Key.L))
                            {
                                (this.DataContext as MessageBoxViewModelBase).Locate.Execute("true");
                                Keyboard.ClearFocus();
                            }
                        }
                    }
                    if (messageBoxVM.IsViewLogVisible == true)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                        {
                            if (Keyboard.IsKeyDown(Key.V))
                            {
                                (this.DataContext as MessageBoxViewModelBase).ViewLog.Execute("true");
                                Keyboard.ClearFocus();
                            }
                        }
                    }

                    // Reads as (Alt and C) or Escape or Return, and is tested even after Locate or
                    // ViewLog ran above.
                    if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.C) || e.Key == Key.Escape || e.Key == Key.Return)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("false");
                        Keyboard.ClearFocus();
                    }
                    // Set whenever the DataContext matches, even when no shortcut was hit, so keys
                    // do not bubble further.
                    e.Handled = true;
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
