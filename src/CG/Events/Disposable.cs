using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.UIElements;

namespace CG
{
    /// <summary>
    /// Disposing of objects of any kind, with the disposers tracked for them.
    /// </summary>
    public static class Disposable
    {
        static readonly ConditionalWeakTable<object, List<object>> _tracked = new ConditionalWeakTable<object, List<object>>();

        // The disposer is disposed with its owner.
        public static void TrackDisposer(object owner, object disposer) => _tracked.GetOrCreateValue(owner).Add(disposer);

        // An element leaves its tree; a disposable is disposed; then what was tracked for it.
        public static void Dispose(object target)
        {
            if (target is VisualElement element)
                element.RemoveFromHierarchy();
            if (target is IDisposable disposable)
                disposable.Dispose();
            if (!_tracked.TryGetValue(target, out var disposers))
                return;
            _tracked.Remove(target);
            foreach (var disposer in disposers)
                Dispose(disposer);
        }

        // Clears the object's reference fields, so that it holds on to nothing.
        public static void NullOut(object target)
        {
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.FieldType.IsValueType && !field.IsInitOnly)
                    field.SetValue(target, null);
        }
    }
}
