// Stand-in for Unity Cloud Code running the game's cloud functions over one player's stored data.
// Not Unity's code nor the game's server scripts: an in-memory store in which each write function
// keeps its payload and the paired read function returns it.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity.Services.Core;

namespace Unity.Services.CloudCode
{
    public static class CloudCodeService
    {
        // Write function → data key ({arg} is taken from the call's arguments) and the argument
        // kept there (null: all of them). A write applies only when that argument is sent.
        static readonly Dictionary<string, (string key, string arg)> Writes = new Dictionary<string, (string, string)>
        {
            ["PLAYER_SAVE_LOADOUT"] = ("loadout", null),
            ["SHIP_SET_LOADOUT"] = ("ship/{loadout}", null),
            ["SHIP_SET_ACTIVE_LOADOUT"] = ("activeShip", "loadout"),
            ["PLAYER_PROFILE_ITEMS"] = ("items/{category}", "items"),
            ["PLAYER_SAVE_PERK_LOADOUT"] = ("perkLoadout/{index}", "perkLevels"),
            ["PLAYER_SET_ACTIVE_PERK_LOADOUT"] = ("activePerkLoadout", "index"),
            ["ACHIEVEMENT_PUT_CLAIMED_ACHIEVEMENTS"] = ("claimed", "claimedAchievements"),
            ["ACHIEVEMENT_PUT_ACHIEVEMENTS_PROGRESS"] = ("progress", "achievements"),
            ["METRIC_PUT_METRICS"] = ("metrics", "metrics"),
            ["PLAYER_PUT_PLAYER_METAQUEST_COMPLETIONS"] = ("metaquests", "completions"),
            ["PLAYER_CACHE_PLAYER_PROFILE"] = ("profile", null),
            ["SESSION_PUT_PRESERVED_SESSION"] = ("session", "data"),
        };

        // Read function → data key, the JSON kept there before any write (null: none), and whether
        // the value is returned as it is rather than as JSON text.
        static readonly Dictionary<string, (string key, string empty, bool raw)> Reads = new Dictionary<string, (string, string, bool)>
        {
            ["PLAYER_GET_LOADOUT"] = ("loadout", "{}", false),
            ["SHIP_GET_ALL_LOADOUTS"] = ("ships", "[]", true),
            ["SHIP_GET_LOADOUT"] = ("ship/{loadout}", null, false),
            ["SHIP_GET_ACTIVE_LOADOUT"] = ("activeShip", null, true),
            ["PLAYER_PROFILE_ITEMS"] = ("items/{category}", "[]", false),
            ["PLAYER_GET_PERK_LOADOUT"] = ("perkLoadout/{index}", null, false),
            ["PLAYER_GET_ACTIVE_PERK_LOADOUT"] = ("activePerkLoadout", null, true),
            ["ACHIEVEMENT_GET_CLAIMED_ACHIEVEMENTS"] = ("claimed", "[]", false),
            ["ACHIEVEMENT_GET_ACHIEVEMENTS_PROGRESS"] = ("progress", "{}", false),
            ["METRIC_GET_METRICS"] = ("metrics", "{}", false),
            ["PLAYER_GET_PLAYER_METAQUEST_COMPLETIONS"] = ("metaquests", "[]", false),
            ["PLAYER_GET_PLAYER_PROFILE"] = ("profile", "{}", false),
            ["SESSION_GET_PRESERVED_SESSION"] = ("session", "null", false),
            ["REWARD_GET_REWARDS"] = ("rewards", "{}", false),
            ["PLAYER_GET_PLAYER_PERKS"] = ("perks", "{}", false),
        };

        static readonly Dictionary<string, JToken> _data = new Dictionary<string, JToken>();
        static readonly Dictionary<string, RequestErrorCode> _failing = new Dictionary<string, RequestErrorCode>();
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static Task<JToken> CallEndpointAsync(string function, string argsJson)
        {
            var args = JsonConvert.DeserializeObject<JObject>(argsJson, Settings);
            return UnityServices.Answer(() => Run(function, args));
        }

        // Host-facing: stored data under a key of the tables above, as an older game version left it.
        public static void SetValue(string key, string json) => _data[key] = JsonConvert.DeserializeObject<JToken>(json, Settings);

        // Host-facing: every call of this function fails with the given code.
        public static void Fail(string function, RequestErrorCode code) => _failing[function] = code;

        internal static void Clear()
        {
            _data.Clear();
            _failing.Clear();
        }

        static JToken Run(string function, JObject args)
        {
            if (_failing.TryGetValue(function, out var code)) throw new RequestFailedException(code, $"Cloud function {function} failed.");
            if (Writes.TryGetValue(function, out var write) && (write.arg == null || args.ContainsKey(write.arg)))
            {
                _data[Key(write.key, args)] = write.arg == null ? args : args[write.arg];
                if (function == "SHIP_SET_LOADOUT")
                {
                    var names = (JArray)(_data.GetValueOrDefault("ships") ?? new JArray());
                    if (!names.Any(n => (string)n == (string)args["loadout"])) names.Add(args["loadout"]);
                    _data["ships"] = names;
                }
                return JValue.CreateNull();
            }
            if (!Reads.TryGetValue(function, out var read)) throw new RequestFailedException(RequestErrorCode.Unknown, $"No cloud function {function}.");
            var value = _data.GetValueOrDefault(Key(read.key, args)) ?? (read.empty == null ? null : JToken.Parse(read.empty));
            if (value == null) return JValue.CreateNull();
            return read.raw ? value.DeepClone() : new JValue(value.ToString(Formatting.None));
        }

        static string Key(string template, JObject args) => Regex.Replace(template, @"\{(\w+)\}", m => (string)args[m.Groups[1].Value]);
    }
}
