using UI.Core;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The player's UI, shown while a menu is open.
    /// </summary>
    public class PlayerUIManager : UIManagerBase<PlayerUIManager>
    {
    }

    /// <summary>
    /// Gives a screen its localised strings.
    /// </summary>
    public class UILocalizationProvider : MonoBehaviour
    {
    }
}
