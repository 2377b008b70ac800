// Stand-in for Steamworks.NET's SteamApps, with no Steam client running.
namespace Steamworks
{
    public static class SteamApps
    {
        // With no Steam client no DLC is installed.
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return false;
        }
    }
}
