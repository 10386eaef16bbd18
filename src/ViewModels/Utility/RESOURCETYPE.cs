/*
 * Win32 resource type values held as uint; RESOURCETYPE_UNKNOWN is 0xFFFFFFFF, the all-ones uint.
 */
namespace LanvaRen.ViewModels.Utility
{
    public enum RESOURCETYPE : uint
    {
        RESOURCETYPE_ANY = 0,
        RESOURCETYPE_DISK = 1,
        RESOURCETYPE_PRINT = 2,
        RESOURCETYPE_UNKNOWN = 0xFFFFFFFF
    }
}
