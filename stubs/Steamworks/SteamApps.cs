// Stand-in for Steamworks.NET's SteamApps, with no Steam client running.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamApps
    {
        private static readonly HashSet<uint> installedForTest = new HashSet<uint>();

        // With no Steam client no DLC is installed, unless a test marked it.
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return installedForTest.Contains(appID.m_AppId);
        }

        // Only a test's own call marks a DLC bought: nothing in the game, the host or a setting calls it.
        public static void SetDlcInstalledForTest(AppId_t appID)
        {
            installedForTest.Add(appID.m_AppId);
        }
    }
}
