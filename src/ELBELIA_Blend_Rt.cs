/*
 * Renders each camera image through pass 0 of mat, giving the shader a second camera's render
 * texture as _MoteurTex.
 */
using UnityEngine;

public class ELBELIA_Blend_Rt : MonoBehaviour
{
    public Material mat;
    public Camera camMoteur;

    public void OnRenderImage(RenderTexture source,RenderTexture destination)
    {
        mat.SetTexture("_MoteurTex",camMoteur.targetTexture);
        Graphics.Blit(source,destination, mat, 0);
    }
}
