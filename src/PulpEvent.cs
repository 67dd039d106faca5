/*
 * A minimal generic event that keeps listeners in a HashSet, so adding the same delegate twice
 * stores it once and removing an absent one does nothing.
 */
using System.Collections.Generic;
using System;

public class PulpEvent<T>
{
    HashSet<Action<T>> listeners = new HashSet<Action<T>>();

    public void AddListener(Action<T> listener)
    {
        listeners.Add(listener);
    }

    public void RemoveListener(Action<T> listener)
    {
        listeners.Remove(listener);
    }

    public void RemoveAllListeners()
    {
        listeners.Clear();
    }

    public void Invoke(T arg0)
    {
        Action<T>[] listenersCopy = CollectionUtils.ToArray(listeners);
        // Listeners run in reverse array order; the set itself gives no defined order.
        for (int i = listenersCopy.Length - 1; i >= 0; i--) {
            listenersCopy[i].Invoke(arg0);
        }
    }
}
