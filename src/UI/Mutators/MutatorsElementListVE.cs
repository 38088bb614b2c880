using System.Collections.Generic;
using UnityEngine.UIElements;

namespace UI.Mutators
{
    /// <summary>
    /// The list of the game's mutators, one label each.
    /// </summary>
    public class MutatorsElementListVE : VisualElement
    {
        public List<string> _source = new List<string>();

        public void TryLoad(List<string> source)
        {
            if (source == null)
                return;
            _source = source;
            Clear();
            foreach (var mutator in source)
                Add(new Label(mutator));
        }
    }
}
