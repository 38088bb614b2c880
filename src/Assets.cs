using System;
using System.Collections;
using UnityEngine;

public enum IconStyle { Default }

public enum EmoteLocomotionEffects { None }

/// <summary>
/// A scriptable object asset that is stored and referenced as itself.
/// </summary>
public abstract class SelfReferencingScriptableObject : ScriptableObject
{
}

[Serializable]
public class EmoteVariant
{
    public float Weight;
}

public interface IGraphicsService
{
    IEnumerator Initialize();
    void Tick(float dt);
    void Shutdown();
}

public class MainMenu : MonoBehaviour
{
}

public static class SceneNames
{
    public const string MainMenu = "MainMenu";
}
