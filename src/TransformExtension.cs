/*
 * Transform helpers that reset local values, list children and siblings, and set a local scale
 * that gives a wanted world scale.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtension
{
    public static void Reset(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    public static Transform[] GetChildren(this Transform transform)
    {
        Transform[] result = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            result[i] = transform.GetChild(i);
        }
        return result;
    }
    /// <summary>
    /// With no parent, transform.root is the transform itself, so this returns its own children.
    /// </summary>
    public static Transform[] GetSiblings(this Transform transform)
    {
        Transform parent = transform.parent;
        if (parent== null)
        {
            return transform.root.GetChildren();
        }
        return parent.GetChildren();
    }
    public static Transform[] GetSiblingsExcludeSelf(this Transform transform)
    {
        List<Transform> result = new List<Transform>(transform.GetSiblings());
        // Walks backwards so RemoveAt does not shift entries still to be checked.
        for(int i = result.Count-1;i>= 0; i--)
        {
            if(result[i] == transform)
            {
                result.RemoveAt(i);
            }
        }
        return result.ToArray();
    }

    // set the scale of a transform to fit a lossyScale in world space
    public static void SetLossyScale(this Transform t, Vector3 value)
    {
        // Temporarily sets localScale to one so lossyScale shows only the parents' scale, then
        // divides the wanted value by it on each axis. E.g. a parent scale of (2, 4, 1) and a
        // value of (1, 1, 1) give a localScale of (0.5, 0.25, 1). An axis where the parents' scale
        // is zero keeps its previous local value.
        Transform parent = t.parent;
        if (parent != null)
        {
            Vector3 tLocalScale = t.localScale;
            t.localScale = Vector3.one;
            Vector3 tLossyScale = t.lossyScale;

            if(tLossyScale.x!=0)
            {
                tLocalScale.x = (value.x / tLossyScale.x);
            }
            if (tLossyScale.y != 0)
            {
                tLocalScale.y = (value.y / tLossyScale.y);
            }
            if (tLossyScale.z != 0)
            {
                tLocalScale.z = (value.z / tLossyScale.z);
            }
            t.localScale = tLocalScale;

        }
        else
        {
            // With no parent, world and local scale are the same.
            t.localScale = value;
        }
    }



}
