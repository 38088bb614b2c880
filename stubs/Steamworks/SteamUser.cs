// Stand-in for Steamworks.NET's SteamUser. Not Valve's code: the local user's Steam ID.
namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            SteamAPI.Check();
            return SteamHost.LocalUser;
        }
    }
}
