using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ResourceAssets;
using Unity.Services.CloudCode;
using UnityEngine;

namespace SYSALIN.Cloud
{
    /// <summary>
    /// Fire-and-forget cloud function calls; the arguments are serialised when called and failures
    /// are logged.
    /// </summary>
    public static class CloudFunctionCaller
    {
        public static async void Call(string name, object args)
        {
            try
            {
                await CloudCodeService.CallEndpointAsync(name, JsonConvert.SerializeObject(args));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// Awaited cloud function reads; a failed call throws RequestFailedException.
    /// </summary>
    public static class LoadCallHandler<T>
    {
        public static Task<T> LoadAsync(string name) => LoadAsync(name, new { });

        public static async Task<T> LoadAsync(string name, object args)
        {
            var result = await CloudCodeService.CallEndpointAsync(name, JsonConvert.SerializeObject(args));
            return result.ToObject<T>();
        }
    }

    public static class JsonParser
    {
        // Dates stay text, so that content kept as it is is written back unchanged.
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
    }

    public static class CloudFunctionMultiplexer
    {
        public static class GUIDUnionLoader
        {
            /// <summary>
            /// The item categories of each cloud collection, registered by the host or the game's item data.
            /// </summary>
            public static readonly Dictionary<string, List<CategoryContainer>> Categories = new Dictionary<string, List<CategoryContainer>>();

            public static IEnumerable<CategoryContainer> LoadCategorised(string collectionName) =>
                Categories.TryGetValue(collectionName, out var categories) ? categories : Enumerable.Empty<CategoryContainer>();
        }
    }

    /// <summary>
    /// One item category of a cloud collection: its cloud name and which items belong to it.
    /// </summary>
    public class CategoryContainer
    {
        readonly string _cloudName;
        readonly Func<GUIDUnion, bool> _contains;

        public CategoryContainer(string cloudName, Func<GUIDUnion, bool> contains)
        {
            _cloudName = cloudName;
            _contains = contains;
        }

        public string GetCloudName() => _cloudName;

        public bool Contains(GUIDUnion item) => _contains(item);
    }
}
