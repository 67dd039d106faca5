/*
 * Projects voxel density onto the plane perpendicular to the chosen axis and paints the result
 * into the main texture of a renderer's material. Each solid voxel adds its neighbourhood density,
 * divided by the resolution along the axis, to the cell at its other two coordinates. GetColor
 * then maps each cell's sum through the colour ranges.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenerateHeatMapSvoProcess : SvoProcess {

    static readonly Color Orange = Color.Lerp(Color.red, Color.yellow, 0.5f);

    [Header("Parameters")]
    public Axis axis = Axis.Y;

    [Tooltip("Result will be written in the main texture of the main material of this renderer")]
    [Header("Result target")]
    public Renderer resultRenderer;
    public bool writeToSharedMaterial;

    public float densityRadius;
    public bool densityRadiusInVoxels;
    public ColorRange[] colors = new ColorRange[] {
        new ColorRange(0.0f, 0.10f, Color.black, Orange),
        new ColorRange(0.10f, 0.25f, Orange, Color.yellow),
        new ColorRange(0.25f, 0.50f, Color.yellow, Color.white),
        new ColorRange(0.50f, 1.00f, Color.white, Color.white),
    };

    public GenerateHeatMapSvoProcess() : base() { }

    protected override void CopyParametersTo(SvoProcess process) {

        GenerateHeatMapSvoProcess other = (GenerateHeatMapSvoProcess)process;

        other.axis = axis;

        other.densityRadius = densityRadius;
        other.densityRadiusInVoxels = densityRadiusInVoxels;
        other.colors = (ColorRange[])colors.Clone();
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target) {

        if (resultRenderer == null) { yield break; }
        // The shared material is the asset used by every renderer that shares it; material gives
        // this renderer its own instance.
        var material = writeToSharedMaterial ? resultRenderer.sharedMaterial : resultRenderer.material;
        if (material == null) { yield break; }

        var svo = target.Svo;
        if (svo == null) { yield break; }

        var tex = material.mainTexture as Texture2D;

        int axisId = (int)axis;
        int axis1, axis2;

        // For Y, texture x is voxel x and texture y is voxel z; for X, they are z and y.
        GetAxes(axis, out axis1, out axis2);

        vec3i resolution = svo.Resolution;
        int width = resolution[axis1], height = resolution[axis2], length = resolution[axisId];
        // Dividing by the column length keeps each sum between 0 and 1 when every density is at
        // most 1; for example, 32 fully dense voxels in a column 64 long give 0.5.
        float iLength = 1f / length;

        var values = new float[width, height];

        float radius = densityRadius;
        if (!densityRadiusInVoxels) {
            radius *= svo.VoxelsPerUnit;
        }
        
        // One sphere is reused for every voxel; only its centre moves.
        VoxelsSphere sphere = new VoxelsSphere(default(vec3i), radius);

        foreach(var voxel in SvoUtility.GetSolidVoxels(svo)) {

            sphere.center = voxel;
            float splat = SvoUtility.GetDensityIn(svo, sphere);

            values[voxel[axis1], voxel[axis2]] += iLength * splat;
        }

        // If there is no existing 2D texture, a new one is created; otherwise the current one is
        // resized to the projected resolution.
        if (tex == null) {
            tex = new Texture2D(width, height);
        } else {
            tex.Resize(width, height, TextureFormat.RGBA32, true);
        }

        for (int a1 = width - 1; a1 >= 0; a1--) {
            for (int a2 = height - 1; a2 >= 0; a2--) {
                tex.SetPixel(a1, a2, GetColor(values[a1, a2]));
            }
        }

        tex.Apply();
        // Assigning the texture back matters when a new texture was created.
        material.mainTexture = tex;
    }

    private void GetAxes(Axis axis, out int axis1, out int axis2) {
        switch (axis) {
            case Axis.X: axis1 = 2; axis2 = 1; break;
            case Axis.Y: axis1 = 0; axis2 = 2; break;
            case Axis.Z: axis1 = 0; axis2 = 1; break;
            default:
                axis1 = -1; axis2 = -1; break;
        }
    }

    private int[] GetCircleRadii(float radius) {
        int maxZ = Mathf.FloorToInt(radius);
        float sqrRadius = radius * radius;

        var radii = new int[maxZ + 1];

        radii[0] = maxZ;

        for (int z = maxZ; z > 0; z--) {
            float floatZ = z;
            radii[z] = Mathf.FloorToInt(Mathf.Sqrt(sqrRadius - floatZ * floatZ));
        }

        return radii;
    }

    public enum Axis {
        X, Y, Z
    }

    [System.Serializable]
    public struct ColorRange {
        public float minimum;
        public float maximum;
        public Color minColor;
        public Color maxColor;

        public ColorRange(float minimum, float maximum, Color minColor, Color maxColor) {
            this.minimum = minimum;
            this.maximum = maximum;
            this.minColor = minColor;
            this.maxColor = maxColor;
        }
    }

    /// <summary>
    /// Ranges are scanned from last to first, so on a shared boundary the later range wins: 0.5
    /// matches both the third and the fourth default ranges and returns white. A heat of 0.05 falls
    /// in the first range with factor 0.5, halfway from black to orange. A zero-width range uses
    /// factor 0.5, and a value outside every range gives transparent.
    /// </summary>
    public Color GetColor(float heat) {
        for (int i = colors.Length - 1; i >= 0; i--) {
            if (heat >= colors[i].minimum && heat <= colors[i].maximum) {

                float diff = colors[i].maximum - colors[i].minimum;
                float factor = diff > 0 ? (heat - colors[i].minimum) / diff : .5f;

                return Color.Lerp(colors[i].minColor, colors[i].maxColor, factor);
            }
        }
        return Color.clear;
    }
}
