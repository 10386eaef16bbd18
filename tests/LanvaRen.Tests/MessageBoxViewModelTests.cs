/*
 * Checks that the message box view models turn each popup button into its dialog result and raise
 * the close event. It also checks that the folder size view model exposes its title and the values
 * it was built with. The theory builds a base view model from the popup type's name and subscribes
 * to CloseWindowEvent. Only then does it execute the chosen command and assert on
 * UserDialogResult.
 */
using System.Windows.Input;
using LanvaRen.ViewModels.MessageBoxServices;

namespace LanvaRen.Tests
{
    public class MessageBoxViewModelTests
    {
        // The popup's buttons: PopupWithOkCancelButton (OK "true", Cancel "false"; also the
        // no-internet popup), PopupWithYesNoCancelButtons (No), PopupForUpgradeContinue and
        // PopupForRestoreSum, each view model built as BriveDorMessageBoxForm builds it.
        [Theory]
        [InlineData(PopupType.PopUpWithOkCancel, "ClosePopUp", "true", PopupResult.OK)]
        [InlineData(PopupType.PopUpWithOkCancel, "ClosePopUp", "false", PopupResult.CANCEL)]
        [InlineData(PopupType.PopupForNoInternet, "ClosePopUp", "false", PopupResult.Continue)]
        [InlineData(PopupType.PopupWithYesNoCancelButtons, "CancelCommand", "false", PopupResult.NO)]
        [InlineData(PopupType.PopupforUpgradeContinue, "CloseUpgradeContinuePopUp", "true", PopupResult.Upgrade)]
        [InlineData(PopupType.PopupforUpgradeContinue, "CloseUpgradeContinuePopUp", "false", PopupResult.Continue)]
        [InlineData(PopupType.PopUpforRestoreSum, "Locate", "true", PopupResult.Locate)]
        [InlineData(PopupType.PopUpforRestoreSum, "ViewLog", "true", PopupResult.VIEWLOG)]
        public void EachButtonGivesTheResultForItsPopupAndClosesTheWindow(PopupType popupType, string command, string parameter, PopupResult expected)
        {
            // The popup type goes in as its enum name, the same string form the folder size test
            // compares PopUpType against.
            var vm = new MessageBoxViewModelBase("text", popupType.ToString(), string.Empty, string.Empty, true);
            bool closed = false;
            // The handler must be attached before Execute, or a close raised during the command
            // would go unseen and the second assertion would fail.
            vm.CloseWindowEvent += () => closed = true;
            // Maps the command name from the test data to its property; any name not listed, here
            // only "ViewLog", falls through to the ViewLog command.
            ICommand button = command switch
            {
                "ClosePopUp" => vm.ClosePopUp,
                "CancelCommand" => vm.CancelCommand,
                "CloseUpgradeContinuePopUp" => vm.CloseUpgradeContinuePopUp,
                "Locate" => vm.Locate,
                _ => vm.ViewLog
            };

            // The parameter is the string "true" or "false", not a bool. For the no-internet
            // popup, "false" gives Continue rather than CANCEL, as the data rows show.
            button.Execute(parameter);

            Assert.Equal(expected, vm.UserDialogResult);
            Assert.True(closed);
        }

        [Fact]
        public void FolderSizePopupShowsItsLocalizedTitleAndValues()
        {
            var vm = new FolderSizeViewModel(@"C:\Users\Docs", "1.5 MB", "42");

            Assert.Equal(PopupType.PopupForFolderSize.ToString(), vm.PopUpType);
            Assert.Equal("Folder size", vm.PopUpTitle);
            // Comparing tuples checks all three values in one assertion, in the constructor's
            // order.
            Assert.Equal((@"C:\Users\Docs", "1.5 MB", "42"), (vm.FolderName, vm.FolderSize, vm.FileCount));
        }
    }
}
