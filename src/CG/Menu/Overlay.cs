using System.Collections.Generic;
using ToolClasses;
using UI.Core;
using UnityEngine;

namespace CG.Menu
{
    /// <summary>
    /// A screen over the menus; it is hidden when it exits.
    /// </summary>
    public class Overlay : MenuScreen
    {
        public override void ExitMenu()
        {
            StaticEnumerations.OnSceneChangedEvent -= ExitMenu;
            base.ExitMenu();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows overlays: each lives in the scene, inactive until it is added.
    /// </summary>
    public class OverlayManager : Singleton<OverlayManager>
    {
        static readonly List<Overlay> _shown = new List<Overlay>();

        public GameObject LeaveGameScreenOverlay;

        public GameObject AddOverlay(GameObject overlay)
        {
            overlay.SetActive(true);
            if (overlay.TryGetComponent(out Overlay screen))
            {
                _shown.Add(screen);
                MenuStack.Push(screen);
            }
            return overlay;
        }

        public static void HideAllOverlay()
        {
            foreach (var overlay in _shown.ToArray())
                if (overlay)
                    overlay.ExitMenu();
            _shown.Clear();
        }
    }
}
