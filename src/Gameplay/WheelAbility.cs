using UnityEngine;
using UnityEngine.UIElements;

namespace Gameplay
{
    /// <summary>
    /// A menu that is opened, and closed with what was chosen (null when nothing was).
    /// </summary>
    public interface IWheelMenu
    {
        void Open();
        void Close(out object selection);
    }

    /// <summary>
    /// An ability driven by a wheel menu: closing the wheel uses the chosen item, or the default.
    /// </summary>
    public abstract class WheelAbility : MonoBehaviour
    {
        public IWheelMenu Menu;

        public virtual void Awake()
        {
        }

        public void OpenWheel() => Menu.Open();

        public void CloseWheel()
        {
            Menu.Close(out object selection);
            if (selection != null)
                ItemSelected(selection);
            else
                UseDefault();
        }

        public virtual void ItemSelected(object item)
        {
        }

        public virtual void UseDefault()
        {
        }
    }

    /// <summary>
    /// Plays EmoteObject once it is set: a variant chosen by the emote's weights, for its Duration;
    /// then EmoteObject is cleared.
    /// </summary>
    public class ExpressEmote : MonoBehaviour
    {
        public Emote EmoteObject;
        public int VariantIndex = -1;
        public float TimeLeft;

        public void Update()
        {
            if (EmoteObject == null)
                return;
            if (VariantIndex < 0)
            {
                VariantIndex = EmoteObject.GetVariantIndex();
                TimeLeft = EmoteObject.Duration;
            }
            else if ((TimeLeft -= Time.deltaTime) <= 0f)
            {
                EmoteObject = null;
                VariantIndex = -1;
            }
        }
    }

    /// <summary>
    /// The gameplay scene's manager; its UIDocument holds the gameplay UI.
    /// </summary>
    public class GameplayManager : MonoBehaviour
    {
        public VisualElement uiRootVE => GetComponent<UIDocument>().rootVisualElement;
    }
}
