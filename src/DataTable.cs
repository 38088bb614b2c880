using UnityEngine;

/// <summary>
/// A data table asset whose shared instance is reachable from static code through Data. The table
/// that was created last becomes the shared one.
/// </summary>
public abstract class DataTable<T> : ScriptableObject where T : DataTable<T>
{
    public static T Data { get; set; }

    protected virtual void OnEnable() => Data = (T)this;
}
