using CG.GameLoopStateMachine.GameStates;

namespace CG.GameLoopStateMachine
{
    /// <summary>
    /// The game state in which the player controls the game.
    /// </summary>
    public class StateGameController : GSBase
    {
    }
}
