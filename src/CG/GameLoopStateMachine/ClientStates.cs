using System.Collections;
using UnityEngine.SceneManagement;

namespace CG.GameLoopStateMachine
{
    /// <summary>
    /// A state of the local player's game; it can change the master scene.
    /// </summary>
    public abstract class ClientState : GameStates.GSBase
    {
        /// <summary>
        /// Starts loading the scene unless it is open already, waits until it is, and then raises
        /// OnSceneChangedEvent.
        /// </summary>
        public virtual IEnumerator TryChangingMasterSceneAndWait(StaticEnumerations.Scene scene)
        {
            string name = scene.ToString();
            if (SceneManager.GetActiveScene().name == name)
                yield break;
            SceneManager.LoadScene(name);
            while (SceneManager.GetActiveScene().name != name)
                yield return null;
            StaticEnumerations.SceneChanged();
        }
    }

    public class StateGlobalGame : ClientState { }
    public class StateTraining : ClientState { }
    public class StatePreGame : ClientState { public static readonly StatePreGame Instance = new StatePreGame(); }
    public class StateHomeRoom : ClientState { public static readonly StateHomeRoom Instance = new StateHomeRoom(); }
    public class StateInGame : ClientState { public static readonly StateInGame Instance = new StateInGame(); }
}
