/*
 * Folder selection modes numbered 1 to 11; no member is 0, so a zero-initialised field matches no
 * name.
 */
namespace LanvaRen.ViewModels.FolderSelection
{
    public enum FolderSelectionType
    {
        Default=1,
        Mapped=2,
        Online=3,
        Sync=4,
        Restore=5,
        Browse=6,
        ExchangeBrick=7,
        ServerBackupRestoreBrowse=8,
        NetworkComputer = 9,
        SyncLocation =10,
        Exclude =11
    };
}
