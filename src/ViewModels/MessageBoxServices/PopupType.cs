/*
 * Popup layouts numbered 0 to 14; an unset field holds 0, which is PopUpWithOkCancel, not the
 * member named Default, which is 12.
 */
namespace LanvaRen.ViewModels.MessageBoxServices
{
    public enum PopupType
    {
        PopUpWithOkCancel = 0,
        PopUpWithOkButton = 1,
        PopUpforRestoreSum = 2,
        PopUpforServiceStop = 3,
        PopupforUpgradeClose = 4,
        PopupforUpgradeContinue = 5,
        PopupWithYesNoCancelButtons = 6,
        YesNoMessageBox = 7,
        YesNoCheckBox = 8,
        PopUpAckUserControl = 9,
        SelectiveSync=10,
        PopupForShutdown=11,
        Default=12,
        PopupForNoInternet=13,
        PopupForFolderSize=14
    }
}
