using System;

namespace ResourceAssets
{
    /// <summary>
    /// A reference to a resource asset by its GUID.
    /// </summary>
    [Serializable]
    public class ResourceAssetRef
    {
        public GUIDUnion AssetGuid;
    }

    /// <summary>
    /// An asset that stores its own GUID.
    /// </summary>
    public interface ISelfReferencingResourceAsset
    {
        GUIDUnion ContainerGuid { get; set; }
    }
}
