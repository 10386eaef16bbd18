/*
 * Keyboard shortcuts for the upgrade-continue popup, which closes through the view model's
 * CloseUpgradeContinuePopUp command rather than ClosePopUp. Alt+U passes "true", and Alt+C or
 * Escape pass "false".
 */
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupForUpgradeContinue.xaml
    /// </summary>
    public partial class PopupForUpgradeContinue : UserControl
    {
        public PopupForUpgradeContinue()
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
                    // Checked first, so if Alt, U and C are all held, the "true" branch wins.
                    if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.U))
                    {
                        (this.DataContext as MessageBoxViewModelBase).CloseUpgradeContinuePopUp.Execute("true");
                        Keyboard.ClearFocus();
                    }
                    else if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.C) || e.Key == Key.Escape)
                    {
                        (this.DataContext as MessageBoxViewModelBase).CloseUpgradeContinuePopUp.Execute("false");
                        Keyboard.ClearFocus();
                    }
                    // Return has no branch here, yet it is still marked handled, so it does
                    // nothing and does not bubble.
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
