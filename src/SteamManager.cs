using Steamworks;
using ToolClasses;
using UnityEngine;

/// <summary>
/// Starts the Steam client API when it wakes, pumps its callbacks every frame, and shuts it down.
/// </summary>
public class SteamManager : Singleton<SteamManager>
{
    public static bool Initialized { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Initialized = SteamAPI.Init();
        if (!Initialized)
            Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed: Steam is not running.");
    }

    void Update()
    {
        if (Initialized)
            SteamAPI.RunCallbacks();
    }

    void OnDestroy() => Dispose();

    public void Dispose()
    {
        Initialized = false;
        SteamAPI.Shutdown();
    }

    public void SetRichPresence(string key, string value) => SteamFriends.SetRichPresence(key, value);
}

public interface IPlatformService
{
    bool IsServiceRunning();
}

public class SteamPlatformService : IPlatformService
{
    public bool IsServiceRunning() => SteamManager.Initialized;
}

/// <summary>
/// The platform service the game runs on.
/// </summary>
public static class Services
{
    public static IPlatformService CurrentService = new SteamPlatformService();
}
