/*
 * Code-behind for the restore popup control; it only loads its XAML layout and has no handlers or
 * state.
 */
using LanvaRen.ViewModels;
using LanvaRen.ViewModels.MessageBoxServices;
using System.Windows;
using System.Windows.Controls;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupForClineRestore.xaml
    /// </summary>
    public partial class PopupForClineRestore : UserControl
    {
        public PopupForClineRestore()
        {
            InitializeComponent();
        }
    }
}
