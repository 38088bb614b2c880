using UnityEngine.UIElements;

namespace UI.Core
{
    public enum ControlState { Closed, Open }

    /// <summary>
    /// An element that is open or closed, shown by the class "open" or "closed".
    /// </summary>
    public class StateVE : VisualElement
    {
        public ControlState State { get; private set; }

        public void SetState(bool open)
        {
            State = open ? ControlState.Open : ControlState.Closed;
            EnableInClassList("open", open);
            EnableInClassList("closed", !open);
        }
    }

    /// <summary>
    /// The element that shows context information; Visible while it is neither hidden nor collapsed.
    /// </summary>
    public class TooltipBaseVE : VisualElement
    {
        public bool Visible => visible && style.display != DisplayStyle.None;
    }
}
