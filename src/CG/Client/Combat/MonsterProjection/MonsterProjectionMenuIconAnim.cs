using UI.Common.Elements;

namespace CG.Client.Combat.MonsterProjection
{
    /// <summary>
    /// The menu icon of a monster projection.
    /// </summary>
    public class MonsterProjectionMenuIconAnim : IconAnimator
    {
        public static MonsterProjectionMenuIconAnim Create(string id) => new MonsterProjectionMenuIconAnim { _k_id = id };
    }
}
