using LanvaRen.ViewModels.MessageBoxServices;

namespace LanvaRen.Tests
{
    public class MessageBoxViewModelTests
    {
        [Theory]
        [InlineData(PopupType.PopUpWithOkCancel, "true", PopupResult.OK)]
        [InlineData(PopupType.PopUpWithOkCancel, "false", PopupResult.CANCEL)]
        [InlineData(PopupType.PopupForNoInternet, "false", PopupResult.Continue)]
        public void ClosePopUpGivesTheResultForItsPopupAndClosesTheWindow(PopupType popupType, string parameter, PopupResult expected)
        {
            var vm = new MessageBoxViewModelBase("text", popupType.ToString(), string.Empty, string.Empty, true);
            bool closed = false;
            vm.CloseWindowEvent += () => closed = true;

            vm.ClosePopUp.Execute(parameter);

            Assert.Equal(expected, vm.UserDialogResult);
            Assert.True(closed);
        }
    }
}
