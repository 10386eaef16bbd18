using LanvaRen.ViewModels.MessageBoxServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace LanvaRen.Views.Windows
{
    /// <summary>
    /// Interaction logic for BriveDorMessageWindow.xaml
    /// </summary>
    public partial class BriveDorMessageWindow : Window
    {
        public BriveDorMessageWindow(MessageBoxViewModelBase vm)
        {
            InitializeComponent();
            // The view model keeps a reference to this window through the close handler, which is
            // never unsubscribed.
            vm.CloseWindowEvent += Vm_CloseWindowEvent;
            this.DataContext = vm;
        }

        private void Vm_CloseWindowEvent()
        {
            this.Close();
        }

        #region Window Events

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Re-enables an owner that was disabled while this window was open; a window without
            // an owner is not affected.
            if (this.Owner != null && !this.Owner.IsEnabled)
            {   // If Owner window set any events to make  IsEnabled property as false then it should be setting back to true while closing child window(ProgressWindow)
                this.Owner.IsEnabled = true;
            }
        }
    }
}
