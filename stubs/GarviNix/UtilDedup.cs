// Stand-in for the GarviNix library: dedup-server account check.
using GarviNix.AppResource;

namespace GarviNix.Utility
{
    /// <summary>
    /// An account uses a dedup server when its own profile, IBCOMMON\&lt;user&gt;\&lt;IBWINIDRIVEINI&gt;
    /// in the data folder, holds DedupServer=1 in its [ELMERAIDRIVE] section.
    /// </summary>
    public class UtilDedup
    {
        public static UtilDedup Instance { get; } = new UtilDedup();

        protected UtilDedup()
        {
        }

        public bool IsDedupServerUser(string user)
        {
            if (string.IsNullOrEmpty(user))
            {
                return false;
            }
            string iniPath = Util.GetAppDataPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + user + "\\" + ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            return Util.ReadIniValue(iniPath, ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "DedupServer") == "1";
        }
    }
}
