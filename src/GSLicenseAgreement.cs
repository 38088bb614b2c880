/*
 * Game-loop state deriving from GSBase that overrides the enter and per-update hooks and offers a
 * handler with the signature of the SceneManager sceneLoaded callback.
 */
using System.Runtime.CompilerServices;
using CG.GameLoopStateMachine;
using CG.GameLoopStateMachine.GameStates;
using UnityEngine.SceneManagement;

public class GSLicenseAgreement : GSBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter(IState previousState)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void UpdateState()
    {
    }
}
