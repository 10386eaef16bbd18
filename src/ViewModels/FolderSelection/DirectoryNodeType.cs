/*
 * Kinds of node in a folder tree; Undefined, value 0, is what an unset field holds.
 */
namespace LanvaRen.ViewModels.FolderSelection
{
    public enum DirectoryNodeType 
    {
        Undefined,
        ThisPC,
        BriveDorAccount,
        FixedDrive,
        NetworkDrive,
        Folder,
        File,
        RemovableDrive
    };
}
