using System.Linq;
using CG.DataTable;

namespace SYSALIN.Cloud
{
    /// <summary>
    /// The player's cloud ID: the PlayFab ID of the account signed in to.
    /// </summary>
    public class SimpleCloudID
    {
        public static SimpleCloudID Instance { get; } = new SimpleCloudID();

        public string CloudID;

        public string GetCloudID() => CloudID;

        // Banned players are listed in the title data.
        public bool HasBanStatus() =>
            PlayfabTitleInfoCache.Data.TryGetValue("BannedCloudIDs", out var banned) && banned.Split(',').Select(s => s.Trim()).Contains(CloudID);
    }
}
