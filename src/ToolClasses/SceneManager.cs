using CG.GameLoopStateMachine;

namespace ToolClasses
{
    /// <summary>
    /// The game's scene changes.
    /// </summary>
    public class SceneManager : Singleton<SceneManager>
    {
        /// <summary>
        /// Loads the main menu unless it is open already (forceReload loads it again). Unless
        /// keepSession, the Steam lobby of the current session is left first.
        /// </summary>
        public void GoToMainMenu(bool keepSession = false, bool forceReload = false)
        {
            if (!keepSession && SteamManager.Initialized)
                SteamService.Instance.LeaveLobby();
            if (forceReload || !GameLoopStateMachine.IsMainMenu)
                UnityEngine.SceneManagement.SceneManager.LoadScene(SceneNames.MainMenu);
        }
    }
}
