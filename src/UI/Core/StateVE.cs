using System;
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

        public Enum EnumState { get; private set; }

        // Any other state: shown by its name in lower case as a class. Without transitions, instant
        // changes nothing.
        public void SetState(Enum state, bool instant = false)
        {
            if (EnumState != null)
                RemoveFromClassList(EnumState.ToString().ToLowerInvariant());
            EnumState = state;
            AddToClassList(state.ToString().ToLowerInvariant());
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
