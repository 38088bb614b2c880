using System.Collections.Generic;
using System.Linq;
using CG;
using CG.Client;
using SYSALIN.Cloud;
using ToolClasses;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Core
{
    /// <summary>
    /// A screen of the menus, shown by its document. It is initialised once, when the engine
    /// starts it or at its first opening if that comes first; MenuStack enters it on each opening;
    /// it is updated each frame while it is on top.
    /// </summary>
    public abstract class MenuScreen : MonoBehaviour
    {
        public UIDocument m_doc;
        bool _initialized;

        public VisualElement Root => m_doc.rootVisualElement;

        public virtual void OnInitialize() { }

        public void Start()
        {
            if (_initialized)
                return;
            _initialized = true;
            OnInitialize();
        }

        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual bool OnExit(bool force = false) => true;
        public virtual void SetVisibility(bool visible) { }

        public virtual void RequestExitMenu()
        {
            if (OnExit())
                ExitMenu();
        }

        public virtual void ExitMenu() => MenuStack.Remove(this);

        public void Update()
        {
            if (MenuStack.Current == this)
                OnUpdate();
        }

        /// <summary>
        /// The local member's player type and cloud ID. Nothing writes them to the Steam lobby, so
        /// they are this client's own.
        /// </summary>
        public static (StaticEnumerations.PlayerType, string) ParseCurrentSteamLobbyData() =>
            (LocalPlayer.Instance.Type, SimpleCloudID.Instance.GetCloudID());
    }

    public static class MenuStack
    {
        static readonly List<MenuScreen> _screens = new List<MenuScreen>();

        public static int Count => _screens.Count;
        public static MenuScreen Current => _screens.LastOrDefault();

        public static void Push(MenuScreen screen)
        {
            _screens.RemoveAll(s => !s || s == screen);
            _screens.Add(screen);
            screen.Start();
            screen.OnEnter();
        }

        public static void Remove(MenuScreen screen) => _screens.Remove(screen);

        // Each screen, the top one first, is closed as a close does; then the stack is empty.
        public static void Clear()
        {
            foreach (var screen in _screens.ToArray().Reverse())
                if (screen)
                    screen.RequestExitMenu();
            _screens.Clear();
        }
    }

    /// <summary>
    /// A manager of a part of the UI, which it shows and hides.
    /// </summary>
    public abstract class UIManagerBase<T> : Singleton<T> where T : UIManagerBase<T>
    {
        public void EnableUI() => SetUI(true);
        public void DisableUI() => SetUI(false);

        void SetUI(bool enabled)
        {
            var document = GetComponent<UIDocument>();
            if (document)
                document.rootVisualElement.SetActive(enabled);
        }
    }
}
