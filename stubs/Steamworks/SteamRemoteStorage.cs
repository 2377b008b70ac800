// Stand-in for Steamworks.NET's SteamRemoteStorage (Steam Cloud files), with no Steam client running.
namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        public static bool IsCloudEnabledForAccount()
        {
            return false;
        }

        public static bool IsCloudEnabledForApp()
        {
            return false;
        }

        // Nothing is written without a Steam client.
        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            return false;
        }

        public static bool FileExists(string pchFile)
        {
            return false;
        }

        public static int GetFileSize(string pchFile)
        {
            return 0;
        }

        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            return 0;
        }
    }
}
