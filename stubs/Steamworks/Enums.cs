// Stand-in for Steamworks.NET's enums, with the values the game uses (numbers as in the Steam SDK).
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultTimeout = 16,
        k_EResultNotLoggedOn = 21,
        k_EResultInsufficientPrivilege = 24,
    }

    public enum EFriendFlags
    {
        k_EFriendFlagAll = 0xFFFF,
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
    }

    public enum ERemoteStoragePublishedFileVisibility
    {
        k_ERemoteStoragePublishedFileVisibilityPublic = 0,
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeCommunity = 0,
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
    }
}
