// Stand-in for Opsive's input base class (Opsive.Shared.Input.PlayerInput). Not Opsive's code: the
// members the game's PlayerInputSystem overrides or calls, written from it.
using UnityEngine;

namespace Opsive.UltimateCharacterController.Networking.Objects { }

namespace Opsive.Shared.Input
{
    public abstract class PlayerInput : MonoBehaviour
    {
        [SerializeField] protected bool m_CheckForController = true;

        // True for the character of the local player; the network sets it false on a remote copy.
        public bool IsOwner { get; set; } = true;

        public virtual bool CanCheckForController => m_CheckForController;

        public bool IsLocalObject() => IsOwner;

        public virtual void Awake() { }
        public virtual void OnRespawn() { }
        public abstract bool GetButtonInternal(string name);
        public abstract bool GetButtonDownInternal(string name);
        public abstract bool GetButtonUpInternal(string name);
        public abstract float GetAxisInternal(string name);
        public abstract float GetAxisRawInternal(string name);
        public virtual Vector2 GetMousePosition() => Vector2.zero;
        public virtual void EnableGameplayInput(bool enable) { }
        public virtual void OnApplicationFocus(bool hasFocus) { }
    }
}
