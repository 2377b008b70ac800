// Stand-in for Steamworks.NET's SteamApps, with no Steam client running.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamApps
    {
        // Stand-in only, for tests: DLC app ids a test declares installed. Nothing in the game sets it.
        public static HashSet<AppId_t> StandIn_TestInstalledDlc = new HashSet<AppId_t>();

        // With no Steam client no DLC is installed.
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return StandIn_TestInstalledDlc.Contains(appID);
        }
    }
}
