/*
 * File selection modes; Default has value 0, so an unassigned field of this type means Default.
 */
namespace LanvaRen.ViewModels.FolderSelection
{
    public enum FileSelectionType
    {
        Default,
        Image,
        DefaultWithNetwork,
        Pst,
        dmp,
        Restore,
        BackupDestination,
        BackupDestinationWithoutNetwork
    };
}
