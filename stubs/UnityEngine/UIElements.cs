// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements). Not Unity's code: an element tree with
// names, class lists and inline style values, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public partial class VisualElement
    {
        readonly List<VisualElement> _children = new List<VisualElement>();
        readonly List<string> _classes = new List<string>();

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        public IStyle style { get; } = new InlineStyle();
        /// <summary>
        /// This visible flag is kept on its own and neither reads nor sets style.visibility, unlike
        /// Unity, where visible follows the visibility style.
        /// </summary>
        public bool visible { get; set; } = true;
        public IEnumerable<VisualElement> Children() => _children;

        public void Add(VisualElement child)
        {
            if (contentContainer != this) { contentContainer.Add(child); return; }
            child.parent?._children.Remove(child);
            child.parent = this;
            _children.Add(child);
            child.SetPanel(panel);
        }

        public void Remove(VisualElement child)
        {
            if (contentContainer != this) { contentContainer.Remove(child); return; }
            if (child?.parent != this) throw new ArgumentException("The element is not a child of this element.");
            _children.Remove(child);
            child.parent = null;
            child.SetPanel(null);
        }

        public void RemoveFromHierarchy() => parent?.Remove(this);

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
        public void AddToClassList(string className) { if (!_classes.Contains(className)) _classes.Add(className); }
        public void RemoveFromClassList(string className) => _classes.Remove(className);
        public bool ClassListContains(string className) => _classes.Contains(className);

        public void ToggleInClassList(string className)
        {
            if (!_classes.Remove(className)) _classes.Add(className);
        }

        // This element and every element below it, depth first.
        internal IEnumerable<VisualElement> Descendants() => _children.SelectMany(c => c.Descendants()).Prepend(this);
    }

    public static class UQueryExtensions
    {
        public static VisualElement Q(this VisualElement e, string name = null, string className = null) => e.Q<VisualElement>(name, className);

        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement =>
            e.Descendants().OfType<T>().FirstOrDefault(d => (name == null || d.name == name) && (className == null || d.ClassListContains(className)));
    }

    public enum LengthUnit { Pixel, Percent }
    public enum Visibility { Visible, Hidden }
    public enum Position { Relative, Absolute }
    public enum DisplayStyle { Flex, None }

    public struct Length
    {
        public float value;
        public LengthUnit unit;
        public Length(float value, LengthUnit unit = LengthUnit.Pixel) { this.value = value; this.unit = unit; }
    }

    public struct StyleLength
    {
        public Length value;
        public StyleLength(Length value) => this.value = value;
        public StyleLength(float value) => this.value = new Length(value);
        public static implicit operator StyleLength(float value) => new StyleLength(value);
    }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, Enum
    {
        public T value;
        public StyleEnum(T value) => this.value = value;
        public static implicit operator StyleEnum<T>(T value) => new StyleEnum<T>(value);
        public bool Equals(StyleEnum<T> other) => value.Equals(other.value);
        public override bool Equals(object obj) => obj is StyleEnum<T> other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);
    }

    public struct Background
    {
        public Sprite sprite;
    }

    public struct StyleBackground
    {
        public Background value;
        public StyleBackground(Sprite sprite) => value = new Background { sprite = sprite };
    }

    public interface IStyle
    {
        StyleLength width { get; set; }
        StyleLength left { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleEnum<Position> position { get; set; }
        StyleEnum<DisplayStyle> display { get; set; }
        StyleBackground backgroundImage { get; set; }
    }

    class InlineStyle : IStyle
    {
        public StyleLength width { get; set; }
        public StyleLength left { get; set; }
        public StyleEnum<Visibility> visibility { get; set; }
        public StyleEnum<Position> position { get; set; }
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleBackground backgroundImage { get; set; }
    }
}
