namespace Gameplay.Utilities
{
    public static class MutatorTracker
    {
        // Whether the command post is a meta one, where the game starts on the ready click.
        public static bool IsMeta;
    }
}
