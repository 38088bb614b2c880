using System.Collections.Generic;
using CG.DataTable;
using UnityEngine.UIElements;

namespace UI.Mutators
{
    /// <summary>
    /// The list of the game's mutators, one label each; an empty source loads the hub's.
    /// </summary>
    public class MutatorsElementListVE : VisualElement
    {
        public List<string> _source = new List<string>();

        public void TryLoad(List<string> source)
        {
            if (source == null)
                return;
            if (source.Count == 0)
                source = PlayfabTitleInfoCache.MutatorsInt.Load(PlayFabManager.Instance.LoadMutatorsFromString);
            _source = source;
            Clear();
            foreach (var mutator in source)
                Add(new Label(mutator));
        }
    }
}
