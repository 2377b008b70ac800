// Stand-in for Steamworks.NET's SteamAPI, SteamClient, Packsize and DllCheck, with no Steam client running.
using System.IO;
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamAPI
    {
        // As the Steam SDK does when the game was not started by Steam: it asks for a restart
        // through the Steam client, unless steam_appid.txt stands in the working directory.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return !File.Exists("steam_appid.txt");
        }

        // No Steam client runs and no licence is held, so Init always fails.
        public static bool Init()
        {
            return false;
        }

        // No callback or call result is ever delivered.
        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
        }
    }

    public static class SteamClient
    {
        // No Steam client sends warnings.
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
        }
    }

    public static class Packsize
    {
        // A local check that the struct layout matches the platform; the stand-in's layout always
        // does, and it does not need a Steam client.
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        // A local check of the Steamworks binaries beside the game; the stand-in has no binaries to
        // get wrong.
        public static bool Test()
        {
            return true;
        }
    }
}
