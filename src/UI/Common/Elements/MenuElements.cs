using UnityEngine.UIElements;

namespace UI.Common.Elements
{
    /// <summary>
    /// A row of entries of which one is selected (class "selected").
    /// </summary>
    public class NavigatorVE : VisualElement
    {
        public const string SELECTED = "selected";

        public void SelectIndex(int index)
        {
            int i = 0;
            foreach (var entry in Children())
                entry.EnableInClassList(SELECTED, i++ == index);
        }
    }

    /// <summary>
    /// An element that shows data that can change; Refresh shows it anew.
    /// </summary>
    public abstract class RefreshableVE : VisualElement
    {
        public abstract void Refresh();
    }

    /// <summary>
    /// An element that checks its arrows, e.g. when the mouse scrolls it.
    /// </summary>
    public interface ITestArrows
    {
        void OnTest();
    }

    /// <summary>
    /// Sent when a panel changes its size.
    /// </summary>
    public class PanelResizeEvent : EventBase<PanelResizeEvent>
    {
    }

    /// <summary>
    /// An element showing a 3D model through a camera, whose view width is set by its data.
    /// </summary>
    public class Visual3DElement : VisualElement
    {
        readonly CameraData _cameraData = new CameraData();

        public CameraData GetCameraData() => _cameraData;

        public class CameraData
        {
            public float width;
        }
    }
}
