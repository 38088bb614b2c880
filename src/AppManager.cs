using Steamworks;
using ToolClasses;
using UnityEngine;

/// <summary>
/// Opens the game's dialogs.
/// </summary>
public class AppManager : Singleton<AppManager>
{
    public void OpenSteamDialog(GameObject prefab, SteamInviteDialogConfiguration configuration)
    {
        prefab.GetComponent<SteamInviteDialog>().Configuration = configuration;
        prefab.SetActive(true);
    }
}

public class SteamInviteDialogConfiguration
{
    public CSteamID SteamId;
    public CSteamID LobbyId;
}

/// <summary>
/// A friend's invite to a Steam lobby; accepting it joins that lobby.
/// </summary>
public class SteamInviteDialog : MonoBehaviour
{
    public SteamInviteDialogConfiguration Configuration;

    public void Accept()
    {
        gameObject.SetActive(false);
        SteamService.Instance.AcceptGameJoin();
    }
}
