/*
 * Popup button outcomes; OK has value 0, so an unset field reads as OK.
 */
namespace LanvaRen.ViewModels.MessageBoxServices
{
    public enum PopupResult
    {
        OK,
        NO,
        CANCEL,
        VIEWLOG,
        Locate,
        Shutdown,
        Upgrade,
        Continue
    }
}
