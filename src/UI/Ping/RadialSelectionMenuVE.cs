using System;
using UnityEngine.UIElements;

namespace UI.Ping
{
    /// <summary>
    /// A radial menu of six option slots. It starts hidden; clicking a slot reports its index and element.
    /// </summary>
    public class RadialSelectionMenuVE : VisualElement
    {
        public const int SlotCount = 6;

        public RadialSelectionMenuVE()
        {
            AddToClassList("radial-menu");
            style.display = DisplayStyle.None;
        }

        public void Init(Action<int, VisualElement> onSelected)
        {
            for (int i = 0; i < SlotCount; i++)
            {
                int index = i;
                var slot = new Button { name = $"radial-option-{i}" };
                slot.AddToClassList("radial-option");
                slot.clicked += () => onSelected(index, slot);
                Add(slot);
            }
        }
    }
}
