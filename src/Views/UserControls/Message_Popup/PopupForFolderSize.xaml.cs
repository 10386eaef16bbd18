/*
 * Code-behind for the folder-size popup that sends keyboard closes to the data context's close
 * command. On load the control takes keyboard focus so key releases reach it, and each time it
 * becomes visible the OK button gets focus on a later dispatcher pass.
 */
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupForFolderSize.xaml
    /// </summary>
    public partial class PopupForFolderSize : UserControl
    {
        public PopupForFolderSize()
        {
            InitializeComponent();
            this.Loaded += (s, e) =>
            {
                Keyboard.Focus(this);
            };
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (this.DataContext is MessageBoxViewModelBase)
                {
                    //Alt + O
                    if (((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.O)) || e.Key == Key.Escape)
                    {
                        Keyboard.ClearFocus();
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                    }
                    // Every key release is marked handled while the data context is a message-box
                    // view model, not just Alt+O or Escape.
                    e.Handled = true;
                }
            }
            catch (Exception) { }
        }

        private void PopupForFolderSize_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Deferred so that focus is applied after the visibility change has finished, not
                // during it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    OkButton.Focus();
                }));
            }
        }
    }
}
