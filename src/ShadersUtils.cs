/*
 * For every renderer under the given objects, looks up each shared material's shader by its own
 * name and assigns the result back. Because shared materials are edited, every renderer using
 * those materials is affected.
 */
using UnityEngine;

public static class ShadersUtils {
    public static void ReapplyInChildren(GameObject[] gameObjects)
    {
        for (int i = gameObjects.Length - 1; i >= 0; --i)
        {
            var renderers = gameObjects[i].GetComponentsInChildren<Renderer>();
            for (int r = renderers.Length - 1; r >= 0; --r)
            {
                var materials = renderers[r].sharedMaterials;
                for (int m = materials.Length - 1; m >= 0; --m)
                {
                    var material = materials[m];
                    if (material != null)
                    {
                        material.shader = Shader.Find(material.shader.name);
                    }
                }
            }
        }
    }
}
