// Stand-in for Steamworks.NET's SteamFriends, with no Steam client running.
namespace Steamworks
{
    /// <summary>
    /// Every query answers as if the user had no friends: counts are 0, lookups give CSteamID(0),
    /// names are empty and checks are false, whatever the arguments; Steamworks.NET asks the Steam
    /// client instead.
    /// </summary>
    public static class SteamFriends
    {
        // No overlay without a Steam client.
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
        }

        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
        }

        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            return 0;
        }

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return new CSteamID(0);
        }

        public static int GetCoplayFriendCount()
        {
            return 0;
        }

        public static CSteamID GetCoplayFriend(int iCoplayFriend)
        {
            return new CSteamID(0);
        }

        public static bool HasFriend(CSteamID steamIDFriend, EFriendFlags iFriendFlags)
        {
            return false;
        }

        public static int GetFriendCoplayTime(CSteamID steamIDFriend)
        {
            return 0;
        }

        public static string GetPlayerNickname(CSteamID steamIDPlayer)
        {
            return string.Empty;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return string.Empty;
        }

        public static string GetPersonaName()
        {
            return string.Empty;
        }

        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
        {
            return false;
        }
    }
}
