using UnityEngine;

namespace ToolClasses
{
    /// <summary>
    /// A component with one shared instance: the one that woke first, or else the first found in the
    /// scene.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<T>();
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
                _instance = (T)this;
        }
    }
}
