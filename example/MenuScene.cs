// The escape menu with its document and the lobby-buddy template, the managers it reads (PlayFab,
// player UI, voice, overlays with the leave-game screen) and the local player's network side. The game
// is in its pre-game state when the menu is opened.
using CG.Client;
using CG.Client.Player;
using CG.GameLoopStateMachine;
using CG.Menu;
using CG.Type.Sound;
using Photon.Pun;
using PlayFab;
using UI;
using UI.Core;
using UnityEngine;
using UnityEngine.UIElements;

static partial class Program
{
    static void BuildMenu()
    {
        Application.version = "1.0";
        PlayFabTitle.TitleData["MutatorsInt"] = "LowGravity, DoubleDamage";
        new GameObject("PlayFab").AddComponent<PlayFabManager>();
        new GameObject("Player UI").AddComponent<PlayerUIManager>();
        new GameObject("Voice").AddComponent<FMODVicePresident>();
        var overlays = new GameObject("Overlays").AddComponent<OverlayManager>();
        overlays.LeaveGameScreenOverlay = new GameObject("Leave Game Screen");
        overlays.LeaveGameScreenOverlay.AddComponent<Overlay>();
        overlays.LeaveGameScreenOverlay.SetActive(false);
        LocalPlayer.Instance.gameObject.AddComponent<PhotonView>();
        LocalPlayer.Instance.gameObject.AddComponent<PlayerManager>();

        var menuObject = new GameObject("Escape Menu");
        var menu = menuObject.AddComponent<EscapeMenu>();
        menu.UIDoc = menuObject.AddComponent<UIDocument>();
        menu.UIDoc.visualTreeAsset = Resources.Load<VisualTreeAsset>("EscapeMenu");
        menu.LobbyBuddyPrefab = Resources.Load<VisualTreeAsset>("LobbyBuddy");
        menu._mainMenu = Object.FindObjectOfType<MainMenu>();

        ClientGame.Instance.ChangeState(StatePreGame.Instance);
        MenuStack.Push(menu);
    }
}
