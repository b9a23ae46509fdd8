// Stand-in for Facepunch.Steamworks' SteamClient and SteamUtils (the package is not available here): a
// local stand-in user is signed in; this machine is not a Steam Deck. No Steam client or server is reached.
namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid => true;
        public static bool IsLoggedOn => true;
        /// <summary>The local stand-in user.</summary>
        public static SteamId SteamId => SteamBackend.LocalUser;
        public static string Name => SteamBackend.NameOf(SteamBackend.LocalUser);
    }

    public static class SteamUtils
    {
        public static bool IsRunningOnSteamDeck => false;
    }
}
