// Stand-in for Steamworks.NET's SteamUser, with no Steam client running.
namespace Steamworks
{
    public static class SteamUser
    {
        // No user is logged on: the nil id.
        public static CSteamID GetSteamID()
        {
            return new CSteamID(0);
        }
    }
}
