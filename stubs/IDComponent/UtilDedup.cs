// Stand-in for the IDComponent library: the same dedup-server account check as GarviNix.
namespace IDComponent.Utility
{
    /// <summary>
    /// IDComponent's name for GarviNix.Utility.UtilDedup; UtilDedup.Instance is the shared one.
    /// </summary>
    public class UtilDedup : GarviNix.Utility.UtilDedup
    {
        private UtilDedup()
        {
        }
    }
}
