// The clonetube HUD, the context info and the emote wheel, with the game and local player they read.
using CG;
using CG.Client;
using Gameplay;
using Photon.Pun;
using UI.Core.Audio;
using UnityEngine;
using UnityEngine.UIElements;

static partial class Program
{
    static void BuildHud()
    {
        // Offline mode lets the Photon calls made by these components run without a server
        // connection.
        PhotonNetwork.OfflineMode = true;
        new GameObject("Client Game").AddComponent<ClientGame>();
        var player = new GameObject("Local Player");
        player.AddComponent<LocalPlayer>().Type = StaticEnumerations.PlayerType.Clone;
        player.AddComponent<ExpressEmote>();
        new GameObject("Clonetube").AddComponent<Clonetube>();

        var hud = new GameObject("Clonetube HUD");
        hud.AddComponent<UIDocument>().visualTreeAsset = Resources.Load<VisualTreeAsset>("ClonetubeUI");
        hud.AddComponent<ClonetubeUIController>();
        new GameObject("Context Info").AddComponent<ContextInfoController>();

        // Each emote gets a two-second duration and a single variant of weight 1.
        var emotes = ScriptableObject.CreateInstance<Data.EmoteTable>();
        foreach (var name in new[] { "Wave", "Salute", "Dance" })
        {
            var emote = ScriptableObject.CreateInstance<Emote>();
            emote.name = name;
            emote.Duration = 2f;
            emote.Variations.Add(new EmoteVariant { Weight = 1f });
            // OnValidate is run by hand only after the fields are set, so anything it derives from
            // Duration and Variations sees their final values.
            emote.OnValidate();
            emotes.Emotes.Add(emote);
        }

        var gameplay = new GameObject("Gameplay");
        gameplay.AddComponent<UIDocument>();
        gameplay.AddComponent<GameplayManager>();

        var wheelObject = new GameObject("Emote Wheel");
        // Unity delays Awake and OnEnable on an inactive object until it is activated. Keeping the
        // object inactive here means EmoteWheel starts only after uiAudio and doc are assigned.
        wheelObject.SetActive(false);
        var wheel = wheelObject.AddComponent<EmoteWheel>();
        wheel.uiAudio = wheelObject.AddComponent<UIAudioProvider>();
        wheel.doc = wheelObject.AddComponent<UIDocument>();
        wheelObject.SetActive(true);
        // The player's ability opens this wheel as its menu.
        player.AddComponent<EmoteWheelAbility>().Menu = wheel;
    }
}
