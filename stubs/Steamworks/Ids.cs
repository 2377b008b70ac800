// Stand-in for Steamworks.NET's id and handle types (CSteamID, AppId_t, PublishedFileId_t, SteamAPICall_t, UGC handles).
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    /// <summary>
    /// Unlike Steamworks.NET, this struct defines no == operator and no conversion back to uint;
    /// Equals still compares m_AppId by value, as for any struct.
    /// </summary>
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t(value);
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    /// <summary>
    /// Like AppId_t, this struct has no == operator and no conversion back to ulong.
    /// </summary>
    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value)
        {
            m_PublishedFileId = value;
        }

        public static explicit operator PublishedFileId_t(ulong value)
        {
            return new PublishedFileId_t(value);
        }

        public override string ToString()
        {
            return m_PublishedFileId.ToString();
        }
    }

    public struct SteamAPICall_t
    {
        // k_uAPICallInvalid: what every asynchronous call answers without a Steam client.
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0x0);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public static bool operator ==(SteamAPICall_t x, SteamAPICall_t y)
        {
            return x.m_SteamAPICall == y.m_SteamAPICall;
        }

        public static bool operator !=(SteamAPICall_t x, SteamAPICall_t y)
        {
            return !(x == y);
        }
    }

    public struct UGCUpdateHandle_t
    {
        // k_UGCUpdateHandleInvalid
        public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(0xffffffffffffffff);

        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value)
        {
            m_UGCUpdateHandle = value;
        }
    }

    public struct UGCQueryHandle_t
    {
        public ulong m_UGCQueryHandle;

        public override string ToString()
        {
            return m_UGCQueryHandle.ToString();
        }
    }

    public struct UGCHandle_t
    {
        public ulong m_UGCHandle;

        public override string ToString()
        {
            return m_UGCHandle.ToString();
        }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public override string ToString()
        {
            return m_SteamLeaderboard.ToString();
        }
    }
}
