/*
 * Popup content with a single acknowledge action that takes keyboard focus once loaded. Alt+O or
 * Enter runs the view model's ClosePopUp with a null parameter and clears focus.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaRen.Views.UserControls.PopupMessageKey
{
    /// <summary>
    /// Interaction logic for PopuMmessageKeyControl.xaml
    /// </summary>
    public partial class PopuMmessageKeyControl : UserControl
    {
        public PopuMmessageKeyControl()
        {
            InitializeComponent();

            Loaded += (s, e) =>
            {
                Keyboard.Focus(this);
            };
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Only a MessageBoxViewModelBase is closed; other data contexts leave keys unhandled.
            if (DataContext is ViewModels.MessageBoxServices.MessageBoxViewModelBase)
            {
                // && binds tighter than ||, so this reads as (Alt and O held) or Return.
                if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.O) || e.Key == Key.Return)
                {
                    (DataContext as ViewModels.MessageBoxServices.MessageBoxViewModelBase).ClosePopUp.Execute(null);
                    Keyboard.ClearFocus();
                }

                // Any key-up is consumed while the DataContext is the base type, even keys that do
                // not close the popup.
                e.Handled = true;
            }
        }
    }
}
