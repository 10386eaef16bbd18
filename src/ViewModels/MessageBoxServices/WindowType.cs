/*
 * Window kinds; Null has no explicit value, so it follows SelectiveSync and gets 2.
 */
namespace LanvaRen.ViewModels.MessageBoxServices
{
    public enum WindowType
    {
        Shell=0,
        SelectiveSync=1,
        Null
    }
}
