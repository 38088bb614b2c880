namespace CG
{
    public static class StaticEnumerations
    {
        public enum PlayerType { None, Clone, Spectator, Sim, Remote }
    }
}
