using System.Collections.Generic;
using System.Linq;
using UI.Ping;

/// <summary>
/// The game's data registry: the emote table and the player's wheel emotes.
/// </summary>
public static class Data
{
    public class EmoteTable : DataTable<EmoteTable>
    {
        public List<Emote> Emotes;
    }

    public static class Emotes
    {
        /// <summary>
        /// One emote per wheel slot: the first of the emote table.
        /// </summary>
        public static IEnumerable<Emote> Wheel => EmoteTable.Data.Emotes.Take(RadialSelectionMenuVE.SlotCount);
    }
}
