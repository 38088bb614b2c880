using System.Collections.Generic;

namespace Gameplay
{
    /// <summary>
    /// A rule of the game in play.
    /// </summary>
    public abstract class CGRule
    {
    }

    public static class CGRuleManager
    {
        public static List<CGRule> allRules = new List<CGRule>();
    }
}
