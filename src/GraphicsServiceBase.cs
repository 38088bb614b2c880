/*
 * Abstract base for a service exposing a coroutine Initialize, a Tick taking a time step and
 * Shutdown, plus a static Instance of type T.
 */
using System.Collections;
using UnityEngine;


public abstract class GraphicsServiceBase<T> : IGraphicsService where T : IGraphicsService
{
    public static T _instance;

    public abstract IEnumerator Initialize();
    public abstract void        Tick(float dt);
    public abstract void        Shutdown();

    public static T Instance => _instance;
}
