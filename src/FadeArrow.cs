/*
 * Makes a 3D arrow follow a UI CanvasGroup. Each frame the mesh renders only while the group's
 * object is active, and its material alpha is set to the starting alpha scaled by the group's
 * alpha.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class FadeArrow : MonoBehaviour
{
    public CanvasGroup canvasGroupRef;

    private float alphaStart;

    private MeshRenderer meshRenderer;

    public void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        // The alpha is captured once so the scaling never compounds. With a start of 0.8 and a
        // group alpha of 0.5, every frame yields 0.4, not 0.4 and then 0.2.
        alphaStart = meshRenderer.material.color.a;
    }

    // Update is called once per frame
    public void Update()
    {
        meshRenderer.enabled = canvasGroupRef.gameObject.activeSelf;
        var currentColor = meshRenderer.material.color;
        var newAlpha = alphaStart * canvasGroupRef.alpha;

        meshRenderer.material.color = new Color(currentColor.r, currentColor.g, currentColor.b, newAlpha);
    }
}
