// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject). Not Unity's code: a plain in-process host written from the
// game's calls, so that the scripts run under .NET. PlayerLoop.RunFrame() runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        internal bool destroyed;
        string _name = "";

        public Object() => Live.Add(this);

        public virtual string name { get => _name; set => _name = value ?? ""; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();

        public static T FindFirstObjectByType<T>() where T : Object =>
            Live.OfType<T>().FirstOrDefault(o => !o.destroyed && (o is not Component c || c.gameObject.activeInHierarchy));

        /// <summary>
        /// Destruction takes effect at once here, with OnDisable and OnDestroy sent during the
        /// call; Unity delays it until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c) c.SendDestroy();
            obj.destroyed = true;
            Live.Remove(obj);
        }

        // Unity's serializer fills serialized fields when it creates an object: null strings become
        // "", arrays empty arrays, lists new lists, [Serializable] classes new instances. Object
        // references and [SerializeReference] fields stay null.
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (target == null || depth > 7) return;
            for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(SerializeReference))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    var ft = f.FieldType;
                    var value = f.GetValue(target);
                    if (value == null)
                    {
                        if (ft == typeof(string)) value = "";
                        else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                        else if (IsSerializableClass(ft)) value = Activator.CreateInstance(ft);
                        else continue;
                        f.SetValue(target, value);
                    }
                    if (IsSerializableClass(ft)) FillSerializedDefaults(value, depth + 1);
                }
            }
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.Assembly == typeof(Object).Assembly && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;

        // Sends a lifecycle message the way Unity does: found by name on the object's own class or
        // its bases, public or not. Exceptions are logged and do not stop the caller.
        internal object SendMessageInternal(string message)
        {
            for (var t = GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { return m.Invoke(this, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> _components = new List<Component>();
        bool _active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; }
        public bool activeSelf => _active;
        /// <summary>
        /// There is no hierarchy: Transform.parent is never set, so only this object's own flag and
        /// its destruction count, where Unity also checks every parent.
        /// </summary>
        public bool activeInHierarchy => _active && !destroyed;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            FillSerializedDefaults(c);
            Attach(c);
            if (activeInHierarchy && c is Behaviour b) b.Activate();
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            _components.Add(c);
        }

        public T GetComponent<T>() => _components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => _components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            // Deactivating only sends OnDisable here, and running coroutines go on; Unity stops a
            // GameObject's coroutines when it is deactivated.
            foreach (var b in _components.OfType<Behaviour>().ToList())
                if (value) b.Activate(); else b.Deactivate();
        }

        internal void DestroyAll()
        {
            foreach (var c in _components.ToList()) Destroy(c);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject?.name ?? base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        /// <summary>
        /// Searches only this GameObject and ignores includeInactive; Unity also searches the
        /// children.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponent<T>();

        internal virtual void SendDestroy() { }
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, enabledSent, started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (value) Activate(); else Deactivate();
            }
        }

        public bool isActiveAndEnabled => _enabled && !destroyed && gameObject.activeInHierarchy;

        internal void Activate()
        {
            if (destroyed || !gameObject.activeInHierarchy) return;
            if (!awoken) { awoken = true; SendMessageInternal("Awake"); }
            if (_enabled && !enabledSent && !destroyed) { enabledSent = true; PlayerLoop.Register(this); SendMessageInternal("OnEnable"); }
        }

        internal void Deactivate()
        {
            if (!enabledSent) return;
            enabledSent = false;
            SendMessageInternal("OnDisable");
        }

        internal override void SendDestroy()
        {
            Deactivate();
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
            if (awoken) SendMessageInternal("OnDestroy");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive GameObject, where Unity logs an error and starts nothing.
            var co = new Coroutine(this, routine);
            PlayerLoop.Coroutines.Add(co);
            co.Step(false);
            return co;
        }

        public void StopAllCoroutines() { foreach (var co in PlayerLoop.Coroutines.Where(c => c.owner == this).ToList()) co.Stop(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type);
            FillSerializedDefaults(so);
            so.SendMessageInternal("Awake");
            so.SendMessageInternal("OnEnable");
            return so;
        }
    }
}
