namespace CG.GameLoopStateMachine.GameStates
{
    /// <summary>
    /// Base of the game-loop states; a state overrides what it does on entry and on each update.
    /// </summary>
    public abstract class GSBase : IState
    {
        public virtual void OnEnter(IState previousState)
        {
        }

        public virtual void UpdateState()
        {
        }
    }
}
