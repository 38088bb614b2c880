/*
 * Serialises the client's whole config data to JSON and writes it to the settings file under the
 * local save path.
 */
using System.IO;
using System.Threading.Tasks;
using CG.Client;
using Newtonsoft.Json;

namespace CG.Player.Settings
{
    /// <summary>
    /// Applies and saves the client's settings.
    /// </summary>
    public static class Applier
    {
        public const string SETTINGS = "Settings.json";

        /// <summary>
        /// Each call replaces the file's contents; the returned task finishes when the write does.
        /// </summary>
        public static Task SaveSettingsToFileAsync() =>
            File.WriteAllTextAsync(LocalSaveHelper.PATH + SETTINGS, JsonConvert.SerializeObject(ClientConfig.Instance.data));
    }
}
