/*
 * Popup content for a yes/no question that takes keyboard focus once loaded, so its KeyUp handler
 * receives keys. With a MessageBoxViewModelBase DataContext, Alt+Y or Enter runs ClosePopUp with
 * "true", and Alt+N or Escape runs it with "false". Focus is then cleared, and exceptions are
 * swallowed.
 */
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for YesNoMessageBox.xaml
    /// </summary>
    public partial class YesNoMessageBox : UserControl
    {
        public YesNoMessageBox()
        {
            InitializeComponent();

            Loaded += (s, e) =>
            {

                // Without this focus, key presses would go to another element and the shortcuts
                // below would never fire.
                Keyboard.Focus(this);
            };

        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (DataContext is MessageBoxViewModelBase)
                {
                    // The Alt state is read from Keyboard.IsKeyDown at key-up time rather than
                    // from e.Key.
                    if (((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.Y)) || e.Key == Key.Return)
                    {
                        (DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                        Keyboard.ClearFocus();
                    }
                    else if (((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.N)) || e.Key == Key.Escape)
                    {
                        (DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("false");
                        Keyboard.ClearFocus();
                    }
                    // Every key-up is marked handled, including keys that match neither branch, so
                    // none bubble past the popup.
                    e.Handled = true;
                }
            }
            catch (Exception) { }
        }
    }
}
