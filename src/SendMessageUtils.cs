/*
 * Typed counterparts of Unity's SendMessage, BroadcastMessage and SendMessageUpwards. A message
 * type T, optionally with a Param value, is delivered to components implementing Handle<T> or
 * Handle<T, Param>. SendMessage reaches one GameObject; Broadcast and Upwards call it for the
 * object and then recurse through children or parents. includeInactive chooses between calling
 * every matching component directly and going through ExecuteEvents, and it is passed down
 * unchanged through the recursion. Component overloads forward to their gameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class SendMessageUtils
{
    public static void SendMessage<T>(this GameObject go) where T : IMessage
    {
        SendMessage<T>(go, false);
    }

    /// <summary>
    /// With includeInactive, every Handle&lt;T&gt; component on the object is called directly,
    /// whatever its active or enabled state. Otherwise nothing happens for an object inactive in
    /// the hierarchy, and ExecuteEvents calls only handlers on active and enabled components.
    /// </summary>
    public static void SendMessage<T>(this GameObject go, bool includeInactive) where T : IMessage
    {
        if (includeInactive)
        {
            foreach (var component in go.GetComponents(typeof(Handle<T>)))
            {
                ((Handle<T>)component).On<T>();
            }
        }
        else if (go.activeInHierarchy)
        {
            // The event data argument is null, so handlers get nothing but the call to On<T>.
            ExecuteEvents.Execute<Handle<T>>(go, null, delegate (Handle<T> handler, BaseEventData eventData)
            {
                handler.On<T>();
            });
        }
    }
    public static void SendMessage<T>(this Component c) where T : IMessage
    {
        SendMessage<T>(c.gameObject);
    }
    public static void SendMessage<T>(this Component c, bool includeInactive) where T : IMessage
    {
        SendMessage<T>(c.gameObject, includeInactive);
    }

    public static void BroadcastMessage<T>(this GameObject go) where T : IMessage
    {
        BroadcastMessage<T>(go, false);
    }
    public static void BroadcastMessage<T>(this GameObject go, bool includeInactive) where T : IMessage
    {
        // Visits the object first, then its children depth first, last child first. Without
        // includeInactive, an inactive object ends the walk there, so none of its descendants are
        // reached.
        if (includeInactive || go.activeInHierarchy)
        {
            go.SendMessage<T>(includeInactive);
            Transform t = go.transform;
            int childCount = t.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                t.GetChild(i).gameObject.BroadcastMessage<T>(includeInactive);
            }
        }
    }
    public static void BroadcastMessage<T>(this Component c) where T : IMessage
    {
        BroadcastMessage<T>(c.gameObject);
    }
    public static void BroadcastMessage<T>(this Component c, bool includeInactive) where T : IMessage
    {
        BroadcastMessage<T>(c.gameObject, includeInactive);
    }

    public static void SendMessageUpwards<T>(this GameObject go) where T : IMessage
    {
        SendMessageUpwards<T>(go, false);
    }
    public static void SendMessageUpwards<T>(this GameObject go, bool includeInactive) where T : IMessage
    {
        // Walks from the object up to the root. An active object's ancestors are all active in the
        // hierarchy, so without includeInactive the walk either reaches the root or does nothing
        // at all.
        if (includeInactive || go.activeInHierarchy)
        {
            go.SendMessage<T>(includeInactive);
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                parent.gameObject.SendMessageUpwards<T>(includeInactive);
            }
        }
    }
    public static void SendMessageUpwards<T>(this Component c) where T : IMessage
    {
        c.gameObject.SendMessageUpwards<T>();
    }
    public static void SendMessageUpwards<T>(this Component c,bool includeInactive) where T : IMessage
    {
        c.gameObject.SendMessageUpwards<T>(includeInactive);
    }
    



    public static void SendMessage<T,Param>(this GameObject go, Param param) where T : IMessage<Param>
    {
        SendMessage<T, Param>(go, param,false);
    }

    /// <summary>
    /// Same dispatch as the parameterless SendMessage, with param passed to each handler's
    /// On&lt;T&gt;; every handler receives the same value.
    /// </summary>
    public static void SendMessage<T,Param>(this GameObject go, Param param, bool includeInactive) where T : IMessage<Param>
    {
        if (includeInactive)
        {
            foreach (var component in go.GetComponents(typeof(Handle<T, Param>)))
            {
                ((Handle<T, Param>)component).On<T>(param);
            }
        }
        else if (go.activeInHierarchy)
        {
            ExecuteEvents.Execute<Handle<T,Param>>(go, null, delegate (Handle<T, Param> handler, BaseEventData eventData)
            {
                handler.On<T>(param);
            });
        }
        
    }
    public static void SendMessage<T,Param>(this Component c, Param param) where T : IMessage<Param>
    {
        SendMessage<T, Param>(c.gameObject, param);
    }
    public static void SendMessage<T,Param>(this Component c, Param param, bool includeInactive) where T : IMessage<Param>
    {
        SendMessage<T, Param>(c.gameObject, param, includeInactive);
    }

    public static void BroadcastMessage<T,Param>(this GameObject go, Param param) where T : IMessage<Param>
    {
        BroadcastMessage<T,Param>(go, param,false);
    }
    /// <summary>
    /// Same traversal as the parameterless BroadcastMessage, carrying param unchanged to every
    /// object in the subtree.
    /// </summary>
    public static void BroadcastMessage<T,Param>(this GameObject go, Param param, bool includeInactive) where T : IMessage<Param>
    {
        if (includeInactive || go.activeInHierarchy)
        {
            go.SendMessage<T,Param>(param,includeInactive);
            Transform t = go.transform;
            int childCount = t.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                t.GetChild(i).gameObject.BroadcastMessage<T,Param>(param,includeInactive);
            }
        }
    }
    public static void BroadcastMessage<T,Param>(this Component c, Param param) where T : IMessage<Param>
    {
        BroadcastMessage<T, Param>(c.gameObject, param);
    }
    public static void BroadcastMessage<T,Param>(this Component c, Param param, bool includeInactive) where T : IMessage<Param>
    {
        BroadcastMessage<T,Param>(c.gameObject,param, includeInactive);
    }

    public static void SendMessageUpwards<T,Param>(this GameObject go, Param param) where T : IMessage<Param>
    {
        SendMessageUpwards<T, Param>(go, param, false);
    }
    /// <summary>
    /// Same upward walk as the parameterless SendMessageUpwards, with param passed unchanged to
    /// each ancestor.
    /// </summary>
    public static void SendMessageUpwards<T,Param>(this GameObject go, Param param, bool includeInactive) where T : IMessage<Param>
    {
        if (includeInactive || go.activeInHierarchy)
        {
            go.SendMessage<T,Param>(param, includeInactive);
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                parent.gameObject.SendMessageUpwards<T,Param>(param,includeInactive);
            }
        }
    }
    /// <summary>
    /// Passes includeInactive as false, matching the GameObject overload.
    /// </summary>
    public static void SendMessageUpwards<T,Param>(this Component c, Param param) where T : IMessage<Param>
    {
        SendMessageUpwards<T, Param>(c.gameObject, param, false);

    }
    public static void SendMessageUpwards<T,Param>(this Component c,Param param,bool includeInactive) where T : IMessage<Param>
    {
        c.gameObject.SendMessageUpwards<T,Param>(param,includeInactive);
    }
}
