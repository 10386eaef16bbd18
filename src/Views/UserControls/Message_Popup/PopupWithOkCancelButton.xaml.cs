/*
 * Ok/Cancel popup. Alt+O or Return run ClosePopUp with "true", while Alt+C or Escape run it with
 * "false", both on the MessageBoxViewModelBase bound as DataContext.
 */
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupWithOkCancelButton.xaml
    /// </summary>
    public partial class PopupWithOkCancelButton : UserControl
    {
        public PopupWithOkCancelButton()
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
                    // IsKeyDown reads the live state at the moment of release, and && binds before
                    // ||, so this is (Alt and O) or Return.
                    if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.O) || e.Key == Key.Return)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                        Keyboard.ClearFocus();
                    }
                    else if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.C) || e.Key == Key.Escape)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("false");
                        Keyboard.ClearFocus();
                    }
                    // Set for every key while the DataContext matches, including keys with no
                    // shortcut.
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
