using System;
using System.Collections.Generic;

/// <summary>
/// Contains all weak references and is periodically cleaned.
/// Warning : Don't pass structs as arguments objects, they need to be boxed.
/// There is no generic way to have weak reference on structs. You'd need something like T where T : class.
/// </summary>
public class WeakDictionary<KEY, VALUE> : IEnumerable<KeyValuePair<KEY, VALUE>>
{
    Dictionary<KEY, WeakReference> data = new Dictionary<KEY, WeakReference>();

    public WeakDictionary()
    {
    }

    public int Count
    {
        get { return data.Count; }
    }

    /// <summary>
    /// Clean unreferenced weak objects. Can be time consuming if number of entries is big.
    /// </summary>
    public void Clean()
    {
        // Dead keys are gathered first because a Dictionary cannot be modified while it is being
        // enumerated.
        var removeList = new List<KEY>(data.Count);
        foreach (var entry in data)
        {
            if (!entry.Value.IsAlive)
                removeList.Add(entry.Key);
        }
        for (int i = removeList.Count - 1; i >= 0; i--)
        {
            data.Remove(removeList[i]);
        }
    }

    public bool Contains(KEY key)
    {
        VALUE value;
        return TryGet(key, out value);
    }

    public bool TryGet(KEY key, out VALUE value)
    {
        WeakReference wr;
        // A dead entry found here is removed, so even a read can shrink Count.
        if (data.TryGetValue(key, out wr))
        {
            if (wr.IsAlive)
            {
                value = (VALUE)wr.Target;
                return true;
            }
            else
                data.Remove(key);
        }

        value = default(VALUE);
        return false;
    }

    /// <summary>
    /// Set value and try to revive dead entries
    /// </summary>
    public void Set(KEY key, VALUE value)
    {
        WeakReference wr;
        // Retargeting the existing WeakReference avoids allocating a new one when a dead entry is
        // revived.
        if (data.TryGetValue(key, out wr))
        {
            // Recycle the weak reference if possible
            wr.Target = value;
        }
        else
        {
            data.Add(key, new WeakReference(value));
        }
    }

    public bool Remove(KEY key)
    {
        return data.Remove(key);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<KeyValuePair<KEY, VALUE>> GetEnumerator()
    {
        // Dead entries are skipped, so the number of items enumerated can be lower than Count.
        foreach (var entry in data)
        {
            WeakReference wr = entry.Value;
            if (wr.IsAlive)
                yield return new KeyValuePair<KEY, VALUE>(entry.Key, (VALUE)wr.Target);
        }
    }
}
