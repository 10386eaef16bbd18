/*
 * Upgrade-close popup. Alt+U closes through ClosePopUp with "true", and Alt+C or Escape close it
 * with "false"; Return is consumed but has no action.
 */
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupforUpgradeClose.xaml
    /// </summary>
    public partial class PopupforUpgradeClose : UserControl
    {
        public PopupforUpgradeClose()
        {
            InitializeComponent();

            Loaded += delegate {
                // Focus is taken on load so the shortcuts work without a click.
                Keyboard.Focus(this);
            };
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (this.DataContext is MessageBoxViewModelBase)
                {
                    // Tested before the Alt+C branch, so holding Alt, U and C together chooses
                    // "true".
                    if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.U))
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                        Keyboard.ClearFocus();
                    }
                    else if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.C) || e.Key == Key.Escape)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("false");
                        Keyboard.ClearFocus();
                    }
                    // Marked handled for any key once the DataContext matches, so unmatched keys
                    // do not bubble.
                    e.Handled = true;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
