using Steamworks;
using ToolClasses;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Opens the game's dialogs.
/// </summary>
public class AppManager : Singleton<AppManager>
{
    public void OpenSteamDialog(GameObject prefab, SteamInviteDialogConfiguration configuration)
    {
        prefab.GetComponent<SteamInviteDialog>().Configuration = configuration;
        // An open dialog is closed first, so that it opens again naming the new friend.
        prefab.SetActive(false);
        prefab.SetActive(true);
    }
}

public class SteamInviteDialogConfiguration
{
    public CSteamID SteamId;
    public CSteamID LobbyId;
}

/// <summary>
/// A friend's invite to a Steam lobby; accepting it joins that lobby. Its view (UIDoc) names the
/// friend and has the accept button.
/// </summary>
public class SteamInviteDialog : MonoBehaviour
{
    public SteamInviteDialogConfiguration Configuration;
    public UIDocument UIDoc;

    public void OnEnable()
    {
        UIDoc.rootVisualElement.Q<Label>("invite-from").text = SteamFriends.GetFriendPersonaName(Configuration.SteamId);
        UIDoc.rootVisualElement.Q<Button>("invite-accept").clicked += Accept;
    }

    public void OnDisable() => UIDoc.rootVisualElement.Q<Button>("invite-accept").clicked -= Accept;

    public void Accept()
    {
        gameObject.SetActive(false);
        SteamService.Instance.AcceptGameJoin();
    }
}
