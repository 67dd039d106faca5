/*
 * Get-or-add helpers for components. Each looks the type up on the GameObject first and adds one
 * only when none is found, so repeated calls reuse a single instance; Component overloads forward
 * to the owning GameObject.
 */
using UnityEngine;

public static class GameObjectUtils
{
    public static T AddMissingComponent<T>(this Component c) where T : Component
    {
        return AddMissingComponent<T>(c.gameObject);
    }
    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }
    public static BASE AddMissingComponent<BASE, DEFAULT>(this Component c) where BASE : Component where DEFAULT : BASE
    {
        return AddMissingComponent<BASE, DEFAULT>(c.gameObject);
    }
    /// <summary>
    /// Looks up by BASE but adds DEFAULT. E.g. with Collider and BoxCollider, an existing
    /// SphereCollider is returned as is, and a BoxCollider is added only when no Collider exists.
    /// </summary>
    public static BASE AddMissingComponent<BASE, DEFAULT>(this GameObject go) where BASE : Component where DEFAULT : BASE
    {
        BASE component = go.GetComponent<BASE>();
        if (component == null)
        {
            component = go.AddComponent<DEFAULT>();
        }
        return component;
    }
    public static void DestroyImmediateComponentIfExist<TYPE>(this GameObject gameObject, bool allowDestroyingAsset) where TYPE : Component
    {
        // Only the first component of the type is destroyed; any further ones stay.
        TYPE component = gameObject.GetComponent<TYPE>();
        if (component != null)
            Object.DestroyImmediate(component, allowDestroyingAsset);
    }
}
