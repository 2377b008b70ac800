// Stand-in for Steamworks.NET's SteamUGC (Workshop), with no Steam client running.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// Nothing reaches the Workshop here. Counts are 0, every setter and DownloadItem give false,
    /// and the calls that start work give SteamAPICall_t.Invalid or UGCUpdateHandle_t.Invalid.
    /// Steamworks.NET passes these calls to the Steam client.
    /// </summary>
    public static class SteamUGC
    {
        public static uint GetNumSubscribedItems()
        {
            return 0;
        }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            return 0;
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            punSizeOnDisk = 0;
            pchFolder = string.Empty;
            punTimeStamp = 0;
            return false;
        }

        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
        {
            return false;
        }

        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            return SteamAPICall_t.Invalid;
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            return UGCUpdateHandle_t.Invalid;
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
        {
            return false;
        }

        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
        {
            return false;
        }

        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility)
        {
            return false;
        }

        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags)
        {
            return false;
        }

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
        {
            return false;
        }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
        {
            return false;
        }

        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            return SteamAPICall_t.Invalid;
        }

        public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID)
        {
            return SteamAPICall_t.Invalid;
        }
    }
}
