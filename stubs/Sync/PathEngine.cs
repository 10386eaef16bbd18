// Stand-in for the Sync library: where the sync settings of an account are kept.
using GarviNix.AppResource;
using GarviNix.Utility;

namespace Sync
{
    public static class PathEngine
    {
        /// <summary>
        /// IBCOMMON\&lt;user&gt;\&lt;sync settings file&gt; in the data folder; empty without a user.
        /// </summary>
        public static string GetSyncConfigFullFilePath(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return string.Empty;
            }
            string appDataPath = Util.GetAppDataPath();
            return appDataPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + userName + "\\" + Util.SyncConfigFile(appDataPath);
        }
    }
}
