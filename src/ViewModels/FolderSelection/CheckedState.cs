/*
 * Three check states; UnChecked has value 0, so an unset field holds it.
 */
namespace LanvaRen.ViewModels.FolderSelection
{
    public enum CheckedState 
    {
        UnChecked,
        Checked,
        Indeterminate
    }
}
