/*
 * Shows the meshes enumerated from a vectorizer as child objects cloned from a prefab. The
 * vectorizer's onChanged event and enabling only set needsRefresh. The next LateUpdate destroys
 * the previous children and builds one per mesh, tracking them in createdChildren so Clear can
 * remove them.
 */
using UnityEngine;
using System.Collections.Generic;

public class VectorizedSvoRenderer : MonoBehaviour
{
    public SvoVectorizer vectorizer;
    public MeshFilter meshFilterPrefab;

    private bool needsRefresh = false;
    private List<MeshFilter> createdChildren = new List<MeshFilter>();

    void OnEnable()
    {
        if (vectorizer != null)
        {
            vectorizer.onChanged.AddListener(OnVectorized);
        }
        needsRefresh = true;
    }
    void OnDisable()
    {
        if (vectorizer != null)
        {
            vectorizer.onChanged.RemoveListener(OnVectorized);
        }
        Clear();
    }
    void OnVectorized()
    {
        needsRefresh = true;
    }

    void LateUpdate()
    {
        if (needsRefresh)
        {
            Refresh();
        }
    }

    void Clear()
    {
        // Skips entries already destroyed elsewhere, which Unity compares equal to null.
        for (int i = createdChildren.Count - 1; i >= 0; i--)
        {
            if (createdChildren[i] != null)
            {
                Destroy(createdChildren[i].gameObject);
            }
        }
        createdChildren.Clear();
    }
    void Refresh()
    {
        needsRefresh = false;
        Clear();

        if (vectorizer == null)
        {
            return;
        }

        Transform transform = this.transform;
        foreach (Mesh mesh in vectorizer)
        {
            MeshFilter go = Instantiate(meshFilterPrefab);
            Transform goTransform = go.transform;
            // The local transform is reset so each mesh appears in this object's local space.
            goTransform.SetParent(transform);
            goTransform.localPosition = Vector3.zero;
            goTransform.localRotation = Quaternion.identity;
            goTransform.localScale = Vector3.one;
            go.sharedMesh = mesh;
            createdChildren.Add(go);
        }
    }
}
