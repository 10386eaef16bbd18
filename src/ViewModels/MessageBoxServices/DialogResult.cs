/*
 * Yes or No dialog answers; Undefined, value 0, is what an unset field holds.
 */
namespace LanvaRen.ViewModels.MessageBoxServices
{
    public enum DialogResult
    {
        Undefined,
        Yes,
        No
    }
}
