/*
 * Extends UI Toolkit elements with tree searches, display and class toggles, one-shot callbacks
 * and a lobby-entry filler, plus a path helper for GameObjects. Every search walks the depth-first
 * list built by All, which starts with the root itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using PhotonPlayer = Photon.Realtime.Player;

namespace UI.Core
{
    public static class MenuElementExtensions
    {
        // The element and all below it, depth first.
        static IEnumerable<VisualElement> All(VisualElement element) => element.Children().SelectMany(All).Prepend(element);

        /// <summary>
        /// A null name or class name matches any element, so Matches(e, null, "row") checks only
        /// the class.
        /// </summary>
        static bool Matches(VisualElement e, string name, string className) =>
            (name == null || e.name == name) && (className == null || e.ClassListContains(className));

        /// <summary>
        /// The root is tested too. Each hit is paired with itself cast to T, which lets T be an
        /// interface such as ITestArrows.
        /// </summary>
        public static IEnumerable<(VisualElement element, T value)> QAll<T>(this VisualElement root) =>
            All(root).Where(e => e is T).Select(e => (e, (T)(object)e));

        public static List<T> QAll<T>(this VisualElement root, string name, string className) =>
            All(root).Where(e => Matches(e, name, className)).OfType<T>().ToList();

        /// <summary>
        /// The predicate runs only on elements whose name already matches.
        /// </summary>
        public static List<VisualElement> QAll(this VisualElement root, string name, Func<VisualElement, bool> predicate) =>
            All(root).Where(e => Matches(e, name, null) && predicate(e)).ToList();

        public static void SetDisplay(this VisualElement element, bool shown) =>
            element.style.display = shown ? DisplayStyle.Flex : DisplayStyle.None;

        public static void SetActive(this VisualElement element, bool active) => element.SetDisplay(active);

        public static void ToggleClass(this VisualElement element, string className, bool enable) =>
            element.EnableInClassList(className, enable);

        public static void OnAttached(this VisualElement element, Action action) => element.RunOnceVEAttached(action);

        /// <summary>
        /// Unregisters before calling, so the callback runs once even if it raises the same event
        /// again or throws.
        /// </summary>
        public static void RegisterOneTimeCallback<TEvent>(this VisualElement element, EventCallback<TEvent> callback) where TEvent : EventBase<TEvent>, new()
        {
            EventCallback<TEvent> once = null;
            once = e =>
            {
                element.UnregisterCallback(once);
                callback(e);
            };
            element.RegisterCallback(once);
        }

        /// <summary>
        /// Shows the player in a lobby entry: named by its cloud ID, with its nick name, marked as
        /// leader or self.
        /// </summary>
        public static void SetData(this VisualElement element, PhotonPlayer player)
        {
            element.name = player.CustomProperties["CUSTOM_AIO_KEY"]?.ToString();
            // The entry must contain a Label named lobby-buddy__name. Otherwise Q returns null and
            // setting its text throws.
            element.Q<Label>("lobby-buddy__name").text = player.NickName;
            // Both classes are set or cleared on each call, so an entry reused for another player
            // drops the old marks.
            element.EnableInClassList(LobbyPanel.LEADER, player.IsMasterClient);
            element.EnableInClassList(LobbyPanel.SELF, player.IsLocal);
        }

        public static string HierarchyPath(this GameObject gameObject)
        {
            string path = gameObject.name;
            // Prepends each parent's name, so a Button under Panel under Canvas gives
            // "Canvas/Panel/Button".
            for (var parent = gameObject.transform.parent; parent != null; parent = parent.parent)
                path = parent.gameObject.name + "/" + path;
            return path;
        }
    }
}
