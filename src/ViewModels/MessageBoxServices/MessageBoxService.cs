/*
 * Shows one modal message window for a view model and returns the PopupResult that the view model
 * holds once the window closes. The two public flags are copied onto the view model first, so they
 * apply to every dialog this instance opens.
 */
using LanvaRen.Views.Windows;
using System.Windows;

namespace LanvaRen.ViewModels.MessageBoxServices
{
    class MessageBoxService
    {
        public bool isLocateVisible = false;
        public bool isViewLogVisible = true;
        internal PopupResult OpenDialog(MessageBoxViewModelBase vm, Window owner)
        {
            var dialog = new BriveDorMessageWindow(vm);

            vm.IsLocateVisible = isLocateVisible;
            vm.IsViewLogVisible = isViewLogVisible;

            if (owner != null)
            {
                dialog.Owner = owner;
            }

            if (dialog.Owner != null)
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                vm.WindowOwnEr = dialog.Owner;
                // The owner is disabled while the dialog is up and enabled again once ShowDialog
                // returns.
                dialog.Owner.IsEnabled = false;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            dialog.Topmost = true;

            dialog.ShowDialog();

            PopupResult msgResult = (dialog.DataContext as MessageBoxViewModelBase).UserDialogResult;

            if (dialog.Owner != null)
            {
                dialog.Owner.IsEnabled = true;
            }

            return msgResult;
        }
    }
}
