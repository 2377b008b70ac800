// Stand-in for Steamworks.NET's SteamUser, with no Steam client running.
namespace Steamworks
{
    public static class SteamUser
    {
        // No Steam client, so no user is logged on.
        public static bool BLoggedOn()
        {
            return false;
        }

        // No user is logged on: the nil id.
        public static CSteamID GetSteamID()
        {
            return new CSteamID(0);
        }
    }
}
