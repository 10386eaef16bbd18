/*
 * Three-way popup with keyboard shortcuts. Alt+Y or Return confirm through ClosePopUp with "true",
 * Alt+N runs CancelCommand with "false", and Alt+C or Escape run ClosePopUp with "false".
 */
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupWithYesNoCancelButtons.xaml
    /// </summary>
    public partial class PopupWithYesNoCancelButtons : UserControl
    {
        public PopupWithYesNoCancelButtons()
        {
            InitializeComponent();

            Loaded += delegate {
                // Takes keyboard focus on load so key releases reach UserControl_KeyUp without a
                // click.
                Keyboard.Focus(this);
            };
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (this.DataContext is MessageBoxViewModelBase)
                {
                    // Branches are tested in order and only the first match runs. "No" (Alt+N) is
                    // the only one routed to CancelCommand rather than ClosePopUp.
                    if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.Y) || e.Key == Key.Return)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                        Keyboard.ClearFocus();
                    }
                    else if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.N))
                    {
                        (this.DataContext as MessageBoxViewModelBase).CancelCommand.Execute("false");
                        Keyboard.ClearFocus();
                    }
                    else if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.C) || e.Key == Key.Escape)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("false");
                        Keyboard.ClearFocus();
                    }

                    // Every key is consumed while the DataContext is a MessageBoxViewModelBase,
                    // matched or not.
                    e.Handled = true;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
