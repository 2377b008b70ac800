// Stand-in for Steamworks.NET's callback and call-result structs, with the fields the game reads.
namespace Steamworks
{
    /// <summary>
    /// This struct holds only the id, while Steamworks.NET's struct also has m_nChangeFlags and a
    /// k_iCallback constant.
    /// </summary>
    public struct PersonaStateChange_t
    {
        public ulong m_ulSteamID;
    }

    public struct ItemInstalled_t
    {
        public const int k_iCallback = 3405;
        public AppId_t m_unAppID;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStoragePublishedFileSubscribed_t
    {
        public const int k_iCallback = 1321;
        public PublishedFileId_t m_nPublishedFileId;
        public AppId_t m_nAppID;
    }

    public struct RemoteStorageSubscribePublishedFileResult_t
    {
        public const int k_iCallback = 1313;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStorageUnsubscribePublishedFileResult_t
    {
        public const int k_iCallback = 1315;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct CreateItemResult_t
    {
        public const int k_iCallback = 3403;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t
    {
        public const int k_iCallback = 3404;
        public EResult m_eResult;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SteamUGCQueryCompleted_t
    {
        public const int k_iCallback = 3401;
        public UGCQueryHandle_t m_handle;
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
        public uint m_unTotalMatchingResults;
        public bool m_bCachedData;
    }

    public struct SteamUGCRequestUGCDetailsResult_t
    {
        public const int k_iCallback = 3402;
        public SteamUGCDetails_t m_details;
        public bool m_bCachedData;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public EWorkshopFileType m_eFileType;
        public AppId_t m_nCreatorAppID;
        public AppId_t m_nConsumerAppID;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public ulong m_ulSteamIDOwner;
        public uint m_rtimeCreated;
        public uint m_rtimeUpdated;
        public uint m_rtimeAddedToUserList;
        public ERemoteStoragePublishedFileVisibility m_eVisibility;
        public bool m_bBanned;
        public bool m_bAcceptedForUse;
        public bool m_bTagsTruncated;
        public string m_rgchTags;
        public UGCHandle_t m_hFile;
        public UGCHandle_t m_hPreviewFile;
        public string m_pchFileName;
        public int m_nFileSize;
        public int m_nPreviewFileSize;
        public string m_rgchURL;
        public uint m_unVotesUp;
        public uint m_unVotesDown;
        public float m_flScore;
        public uint m_unNumChildren;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    /// <summary>
    /// Steamworks.NET's struct also carries the score, whether it changed and the previous global
    /// rank; these are left out here.
    /// </summary>
    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nGlobalRankNew;
    }
}
