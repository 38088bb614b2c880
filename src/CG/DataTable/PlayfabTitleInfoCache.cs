/*
 * Holds two caches: PlayFab title data kept as strings by key, read through typed per-key readers,
 * and string lists stored as JSON files in the local save folder, read on first use and then held
 * in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace CG.DataTable
{
    /// <summary>
    /// The title data last read from PlayFab, by key.
    /// </summary>
    public static class PlayfabTitleInfoCache
    {
        public static readonly Dictionary<string, string> Data = new Dictionary<string, string>();

        public static readonly TitleInfo MutatorsInt = new TitleInfo("MutatorsInt");

        public class TitleInfo
        {
            readonly string _key;

            public TitleInfo(string key) => _key = key;

            /// <summary>
            /// A key that is not in Data hands parse an empty string, so every parse function must
            /// accept "".
            /// </summary>
            public T Load<T>(Func<string, T> parse) => parse(Data.TryGetValue(_key, out var value) ? value : "");
        }
    }

    /// <summary>
    /// Lists kept in the local save folder.
    /// </summary>
    public static class PlayerPrefsCache
    {
        public static readonly SavedList EnemyWardrobeNeverOwned = new SavedList("EnemyWardrobeNeverOwned");

        public class SavedList
        {
            readonly string _file;
            List<string> _items;

            public SavedList(string name) => _file = LocalSaveHelper.PATH + name;

            /// <summary>
            /// The file is read once and then cached, so later changes to the file on disk are not
            /// seen; a missing file starts an empty list.
            /// </summary>
            public List<string> Items => _items ??= File.Exists(_file) ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(_file)) : new List<string>();

            // Writes the list and returns it.
            public List<string> Save()
            {
                // The whole in-memory list is written, replacing the file's contents.
                File.WriteAllText(_file, JsonConvert.SerializeObject(Items));
                return Items;
            }
        }
    }
}
