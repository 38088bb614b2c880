using System.Collections.Generic;

/// <summary>
/// A dictionary kept in serialised data; its JSON form is a plain object.
/// </summary>
public class UnitySerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    /// <summary>
    /// A copy keyed by each key's string form.
    /// </summary>
    public SerializableDict<string, TValue> CastToSerializable()
    {
        var result = new SerializableDict<string, TValue>();
        foreach (var pair in this)
        {
            result[pair.Key.ToString()] = pair.Value;
        }
        return result;
    }
}

/// <summary>
/// A dictionary sent to the cloud; its JSON form is a plain object.
/// </summary>
public class SerializableDict<TKey, TValue> : Dictionary<TKey, TValue>
{
}
