using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Common
{
    /// <summary>
    /// The experience bar of the rewards; Setup shows it.
    /// </summary>
    public class RewardExpBar : VisualElement
    {
        public void Setup() => style.display = DisplayStyle.Flex;
    }

    /// <summary>
    /// Lays out a UI Toolkit screen on the object it sits on.
    /// </summary>
    public class UIElementsScreenLayoutElement : MonoBehaviour
    {
    }
}
