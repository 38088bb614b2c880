using CG.Client.PlayerData;
using UnityEngine;

namespace UI.Common.Elements
{
    /// <summary>
    /// Animates the icon of one entry (its id); converting hands the icon to another animator,
    /// which is then disposed with this one.
    /// </summary>
    public class IconAnimator
    {
        public string _k_id;
        public IconAnimator _converted;

        public void Convert(IconAnimator next)
        {
            _converted?.DisposeAll();
            _converted = next;
        }

        public void DisposeAll()
        {
            _converted?.DisposeAll();
            _converted = null;
        }
    }

    public class DefaultIconAnim : IconAnimator
    {
        public static DefaultIconAnim Create(string id) => new DefaultIconAnim { _k_id = id };
    }

    public class PlayerProjectionMenuIconAnim : IconAnimator
    {
        public ProjectionCosmetic Projection;
        public Material ProjectionColorMaterial;

        public static PlayerProjectionMenuIconAnim Create(string id, ProjectionCosmetic projection) =>
            new PlayerProjectionMenuIconAnim { _k_id = id, Projection = projection };
    }
}
