/*
 * Lets Unity save a Dictionary by mirroring it into parallel key and value lists.
 * OnBeforeSerialize refills the lists from the current pairs, and OnAfterDeserialize rebuilds the
 * dictionary from the lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    public List<TKey> keys = new List<TKey>();
    [SerializeField]
    public List<TValue> values = new List<TValue>();

    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        this.Clear();

        // Lists of unequal length mean one of the types could not be serialized. A duplicate or
        // null key makes the Add below throw.
        if (keys.Count != values.Count)
            throw new Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));
        
        for (int i = 0; i < keys.Count; ++i)
            this.Add(this.keys[i], this.values[i]);
    }
}
