/*
 * Checks that the game loop state machine calls UpdateState on its current state once per frame,
 * using a state that counts those calls.
 */
using CG.GameLoopStateMachine;
using Xunit;

public class GameLoopTests : EngineTest
{
    class CountingState : ClientState
    {
        public int Updates;
        public override void UpdateState() => Updates++;
    }

    [Fact]
    public void AnEnteredStateIsUpdatedEachFrame()
    {
        var state = new CountingState();
        GameLoopStateMachine.ChangeState(state);
        // Two frames must give exactly two updates, so ChangeState itself does not update the new
        // state.
        RunFrames(2);
        Assert.Equal(2, state.Updates);
    }
}
