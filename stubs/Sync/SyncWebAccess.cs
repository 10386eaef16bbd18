// Stand-in for the Sync library: opens a sync folder in the web view of the account. Plain
// stand-in: the web sign-in is not part of this project, so the folder it would open is written to
// the trace.
using GarviNix.Utility;

namespace Sync
{
    public class SyncWebAccess
    {
        public void Open(string userName, string syncFolder, string configFile)
        {
            new Util().Write_Trace("SyncWebAccess.Open: web view of " + syncFolder + " for " + userName + " (settings " + configFile + ")");
        }
    }
}
