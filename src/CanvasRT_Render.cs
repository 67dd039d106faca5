/*
 * Keeps two render textures, one for the render camera and one for the shadow camera, sized to the
 * active panel times scale. Every frame it checks the panel's pixel size and rebuilds both
 * textures when it changes. It also shows the render camera's texture in the panel's RawImage.
 */
using UnityEngine;

using UnityEngine.UI;

public class CanvasRT_Render : MonoBehaviour
{
    public static CanvasRT_Render instance;

    public float scale = 0.7f;

    [ReadOnly]
    public RenderTexture renderRT;
    [ReadOnly]
    public RenderTexture moteurRT;

    /// <summary>
    /// Panel size in screen pixels that the current textures were built for.
    /// </summary>
    [ReadOnly]
    Vector2 rectSize;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if(ResAsChanged())
        {
            GenerateRT();
        }
    }

    public void SetNewCanvas()
    {
        rectSize = CanvasRT_Manager.instance.GetRectTransSize();
        GenerateRT();
    }

    /// <summary>
    /// Returns early when no panel has registered yet. Otherwise it releases the old temporaries
    /// before requesting new ones, so resizing does not pile up textures. Example: a 1000x800 panel
    /// with scale 0.7 yields 700x560 textures, with the int cast truncating fractions. Each texture
    /// has a 24-bit depth buffer and 4x multisampling.
    /// </summary>
    public void GenerateRT()
    {

        if (CanvasRT_Manager.instance.canvasRTPanel == null)
        {
            return;
        }


        if (moteurRT != null)
        {
            RenderTexture.ReleaseTemporary(moteurRT);
        }

        moteurRT = RenderTexture.GetTemporary(
                                  (int)(rectSize.x * scale),
                                  (int)(rectSize.y * scale),
                                  24,
                                  RenderTextureFormat.ARGB32);

        moteurRT.antiAliasing = 4;

        Camera_Manager.instance.cameraShadow.targetTexture = moteurRT;


        if (renderRT != null)
        {
            RenderTexture.ReleaseTemporary(renderRT);
        }
        renderRT = RenderTexture.GetTemporary((int)(rectSize.x * scale),
                                                (int)(rectSize.y * scale),
                                               24,
                                               RenderTextureFormat.ARGB32);
        renderRT.antiAliasing = 4;
        Camera_Manager.instance.cameraRender.targetTexture = renderRT;

        CanvasRT_Manager.instance.canvasRTPanel.rawImage.texture = renderRT;
    }

    /// <summary>
    /// Stores the new size before returning true, so the GenerateRT call that follows in Update
    /// uses it. The size comparison goes through Maths.instance.V2Equal.
    /// </summary>
    bool ResAsChanged()
    {
        if(CanvasRT_Manager.instance.canvasRTPanel == null)
        {
            return false;
        }
        Vector2 newSize = CanvasRT_Manager.instance.GetRectTransSize();
        if(!Maths.instance.V2Equal(newSize, rectSize))
        {

            rectSize = newSize;
            return true;
        }
        return false;
    }

}
