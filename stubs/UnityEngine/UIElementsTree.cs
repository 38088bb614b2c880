// Stand-in for more of Unity's UI Toolkit element tree (UnityEngine.UIElements). Not Unity's code:
// Contains and Clear, written from the game's calls.
using System.Linq;

namespace UnityEngine.UIElements
{
    public partial class VisualElement
    {
        // True for this element and every element below it; false for null.
        public bool Contains(VisualElement child)
        {
            for (var e = child; e != null; e = e.parent)
                if (e == this) return true;
            return false;
        }

        public void Clear()
        {
            foreach (var child in contentContainer.Children().ToList()) child.RemoveFromHierarchy();
        }
    }
}
