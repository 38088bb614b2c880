// Stand-in for Unity's Localization package (UnityEngine.Localization). Not Unity's code: the
// string-table reference type the game's fields name.
namespace UnityEngine.Localization
{
    [System.Serializable]
    public class LocalizedStringTable { }
}

namespace UnityEngine.Localization.Components { }
