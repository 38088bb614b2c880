// Stand-in for Unity's UI Toolkit controls, UIDocument and UXML assets (UnityEngine.UIElements,
// Resources). Not Unity's code: written from the game's calls. A VisualTreeAsset is read from a
// UXML file through Resources.Load, and each CloneTree builds a new tree from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine.UIElements;

namespace UnityEngine.UIElements
{
    public class BindableElement : VisualElement { }

    public class TemplateContainer : BindableElement { }

    public class TextElement : BindableElement
    {
        public virtual string text { get; set; } = "";
    }

    public class Label : TextElement
    {
        public Label() { }
        public Label(string text) => this.text = text;
    }

    public class Button : TextElement
    {
        public event Action clicked;
        public Button() => RegisterCallback<ClickEvent>(_ => clicked?.Invoke());
    }

    public class ScrollView : VisualElement
    {
        readonly VisualElement _content;

        public ScrollView()
        {
            var content = new VisualElement { name = "unity-content-container" };
            Add(content);
            _content = content;
        }

        public override VisualElement contentContainer => _content ?? this;
    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is not CallbackEventHandler handler) return false;
            handler.RegisterCallback(callback);
            return true;
        }
    }

    // Setting value to a new one sends a ChangeEvent; SetValueWithoutNotify sends none.
    // A field carries Unity's USS classes, and its input is a child element.
    public abstract class BaseField<TValueType> : BindableElement, INotifyValueChanged<TValueType>
    {
        TValueType _value;

        protected BaseField()
        {
            AddToClassList("unity-base-field");
            var input = new VisualElement();
            input.AddToClassList("unity-base-field__input");
            Add(input);
        }

        public virtual TValueType value
        {
            get => _value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(_value, value)) return;
                SetValueWithoutNotify(value);
                SendEvent(ChangeEvent<TValueType>.GetPooled(value));
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue) => _value = newValue;
    }

    public class Toggle : BaseField<bool> { }

    public class TextField : BaseField<string>
    {
        public TextField() => SetValueWithoutNotify("");
        public string text => value;
    }

    // The root is never null; it is rebuilt from the asset when the asset is set and is attached
    // to the document's panel.
    public class UIDocument : MonoBehaviour
    {
        VisualTreeAsset _visualTreeAsset;
        TemplateContainer _root;
        Panel _panel;

        public VisualTreeAsset visualTreeAsset
        {
            get => _visualTreeAsset;
            set
            {
                _visualTreeAsset = value;
                Rebuild();
            }
        }

        public VisualElement rootVisualElement => _root ?? Rebuild();

        VisualElement Rebuild()
        {
            _panel ??= new Panel { document = this };
            _root?.SetPanel(null);
            _root = _visualTreeAsset ? _visualTreeAsset.CloneTree(null) : new TemplateContainer();
            _root.name = name;
            _root.SetPanel(_panel);
            return _root;
        }
    }

    public class VisualTreeAsset : ScriptableObject
    {
        XElement _uxml;

        internal static VisualTreeAsset Load(string file)
        {
            var asset = CreateInstance<VisualTreeAsset>();
            asset._uxml = XElement.Load(file);
            return asset;
        }


        public TemplateContainer CloneTree(string bindingPath)
        {
            var container = new TemplateContainer();
            foreach (var x in _uxml.Elements()) Build(x, container);
            return container;
        }

        // A tag names a UI Toolkit type, or by its XML namespace or its full name one of the
        // game's element types. Reads name, class and text.
        static void Build(XElement x, VisualElement parent)
        {
            string ns = x.Name.NamespaceName, tag = x.Name.LocalName;
            string fullName = ns != "" ? ns + "." + tag : tag.Contains('.') ? tag : "UnityEngine.UIElements." + tag;
            var type = typeof(VisualElement).Assembly.GetType(fullName);
            if (type == null || !typeof(VisualElement).IsAssignableFrom(type))
            {
                Debug.LogWarning($"UXML: unknown element {fullName}");
                return;
            }
            var e = (VisualElement)Activator.CreateInstance(type);
            e.name = (string)x.Attribute("name");
            foreach (var c in ((string)x.Attribute("class") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)) e.AddToClassList(c);
            if (e is TextElement t && x.Attribute("text") != null) t.text = (string)x.Attribute("text");
            parent.Add(e);
            foreach (var child in x.Elements()) Build(child, e);
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        // Reads Resources/<path>.uxml beside the program as a VisualTreeAsset; null when there is none.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".uxml");
            return typeof(T).IsAssignableFrom(typeof(VisualTreeAsset)) && File.Exists(file) ? (T)(Object)VisualTreeAsset.Load(file) : null;
        }
    }
}
