/*
 * Stores named ints on a GameObject in a set sorted by name, and raises events when a value
 * changes or is removed. Lookups build a throwaway property holding only the name and search the
 * ArraySortedSet with a comparer that reads only names. Set adds an entry only when no entry with
 * that name is found. IncreaseInt and DecreaseInt read with a default of zero and write through
 * SetInt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[DisallowMultipleComponent]
public class Properties : MonoBehaviour
{

    public class Property<T>
    {
        public string name;
        public T value;

        public Property()
        {
        }

        public Property(string name, T value)
        {
            this.name = name;
            this.value = value;
        }
    }

    public class PropertyNameComparer<T, P> : IComparer<P> where P : Property<T>
    {
        public int Compare(P p1, P p2)
        {
            // Ordering uses string.CompareTo, which compares by culture rules.
            return p1.name.CompareTo(p2.name);
        }
    }

    public class PropertySet<T, P> : ArraySortedSet<P> where P : Properties.Property<T>
    {
        public PropertySet()
            : base(new PropertyNameComparer<T, P>())
        { }
    }

    [System.Serializable]
    public class IntProperty : Property<int>
    {
        public IntProperty()
        {
        }

        public IntProperty(string name, int value) : base(name, value)
        {
        }
    }

    [System.Serializable]
    public class IntPropertySet : PropertySet<int, IntProperty>
    {
        public IntPropertySet()
        {
        }
    }

    [Header("Int properties")]
    public IntPropertySet intProperties = new IntPropertySet();

    [SerializeField]
    public StringEvent onIntPropertyChanged = new StringEvent();
    [SerializeField]
    public StringEvent onIntPropertyRemoved = new StringEvent();

    #region Helper Methods

    private bool TryGet<T, P>(PropertySet<T, P> properties, string name, out T value) where P : Property<T>, new()
    {
        // The probe carries only the name, which is all the comparer reads.
        var p = new P();
        p.name = name;
        P found;
        if (properties.Find(p, out found))
        {
            value = found.value;
            return true;
        }
        value = default(T);
        return false;
    }

    private T Get<T, P>(PropertySet<T, P> properties, string name, T defaultValue) where P : Property<T>, new()
    {
        T value;
        if (TryGet(properties, name, out value))
        {
            return value;
        }
        return defaultValue;
    }

    private bool Set<T, P>(PropertySet<T, P> properties, string name, T value) where P : Property<T>, new()
    {
        var p = new P();
        p.name = name;
        P found;
        if (properties.Find(p, out found))
        {
            // Writing an equal value returns false, so SetInt raises no change event.
            if (EqualityComparer<T>.Default.Equals(found.value, value))
            {
                return false;
            }
            // found is the stored instance, so the value is updated in place; its name, and so its
            // sort position, is unchanged.
            found.value = value;
        }
        else
        {
            p.value = value;
            properties.Add(p);
        }
        return true;
    }

    private bool Remove<T, P>(PropertySet<T, P> properties, string name) where P : Property<T>, new()
    {
        var p = new P();
        p.name = name;
        return properties.Remove(p);
    }

    #endregion

    #region Int Properties

    public bool TryGetInt(string name, out int value)
    {
        return TryGet(intProperties, name, out value);
    }

    public int GetInt(string name, int defaultValue)
    {
        return Get(intProperties, name, defaultValue);
    }

    public bool SetInt(string name, int value)
    {
        if (Set(intProperties, name, value))
        {
            onIntPropertyChanged.Invoke(name);
            return true;
        }
        return false;
    }

    public void IncreaseInt(string name, int increment)
    {
        // A missing name counts as 0: IncreaseInt("hp", 5) on an absent entry stores 5 and fires
        // onIntPropertyChanged.
        SetInt(name, GetInt(name, 0) + increment);
    }

    public void DecreaseInt(string name, int decrement)
    {
        SetInt(name, GetInt(name, 0) - decrement);
    }

    public bool RemoveInt(string name)
    {
        // onIntPropertyRemoved fires only when an entry was actually removed.
        if (Remove(intProperties, name))
        {
            onIntPropertyRemoved.Invoke(name);
            return true;
        }
        return false;
    }

    #endregion
}
