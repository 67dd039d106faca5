/*
 * Fits a round shape, cloned from an asset, onto the edges of a source sprite. A reset clones the
 * shape and runs Canny detection on the source, per color channel or on brightness, to get an edge
 * mask and a gradient field. It then places an origin pixel between a default position and the
 * median of the edge pixels, and derives pixels-per-unit from the image height. Magnetization
 * iterations pass all of this state to a shared routine that moves the shape, so a reset must come
 * before any iteration. After each step, debug sprites of the edges and of the drawn shape are
 * rebuilt and published.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    /// <summary>
    /// The RoundShapeMagnetizer component allows to magnetize a RoundShape on the edges of a give source Sprite.
    /// </summary>
    public class RoundShapeMagnetizer : MonoBehaviour
    {
        #region Sources
        [Header("Sources")]

        [SerializeField]
        private Sprite source;

        [SerializeField]
        public RoundShape2DAsset shapeAsset;
        #endregion

        #region Canny Filter Parameters
        [Header("Canny Filter Parameters")]
        [SerializeField] private float blurRadius = 0f;
        [SerializeField] private int cannyLowerThreshold = 5;
        [SerializeField] private int cannyUpperThreshold = 30;
        [SerializeField] private bool rgb = true;
        #endregion

        #region Positioning Parameters
        [Header("Positioning Parameters")]
        [SerializeField] private Vector2 relativeDefaultOrigin = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Per-axis weight from the default origin toward the edge median: 0 keeps the default and
        /// 1 uses the median. Values outside 0..1 extrapolate because the lerp is unclamped.
        /// </summary>
        [SerializeField] private Vector2 medianPointOriginLerpFactor = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The edge image height maps to this many units, which fixes pixelsPerUnit for both
        /// magnetization and drawing.
        /// </summary>
        [SerializeField] private float imageHeightInUnits = 2f;
        #endregion

        #region Magnetization Parameters
        [Header("Magnetization Parameters (in units)")]
        [SerializeField] private float magnetizeRadius = 0.5f; 
        [SerializeField] private float maxDisplacementStopThreshold = 0.5f;
        [SerializeField] private int maxIterations = 20;

        [SerializeField][Range(0f, 1f)] private float pixelForcesBlendFactor = 0.5f;

        [SerializeField] private int maxConstraintIterationsPerIteration = 2;
        [SerializeField][Range(0f, 90f)] private float maxRotationDegreesPerConstraintIteration = 10f;
        #endregion

        #region Events
        [Header("Events")]

        public SpriteEvent onSourceChanged = new SpriteEvent();
        public RoundShape2DEvent onShapeChanged = new RoundShape2DEvent();
        #endregion

        #region Result
        /// <summary>
        /// Not serialized, so the shape stays null until a reset clones it from the asset.
        /// </summary>
        [Header("Result")]

        private RoundShape2D shape;
        #endregion

        #region Debug Parameters
        [Header("Debug Parameters")]

        public Color32 cannyContoursSpriteBackgroundColor = Color.white;
        public Color32 cannyContoursSpriteContourColor = Color.black;
        [Space]
        public Color32 shapeSpriteBackgroundColor = Color.clear;
        public Color32 shapeSpriteContourColor = Color.yellow;
        public Color32 shapeSpriteLinksColor = Color.yellow;
        #endregion

        #region Debug Events
        [Header("Debug Events")]
        public SpriteEvent onCannyContoursSpriteChanged = new SpriteEvent();
        public SpriteEvent onShapeSpriteChanged = new SpriteEvent();
        #endregion


        #region Private    
        /// <summary>
        /// The edge mask and gradient field share the source rect's size and are rebuilt together
        /// by UpdateEdgesAndNormals; both are null when there is no source.
        /// </summary>
        private bool[,] edges;
        private Vector2[,] gradients;
        /// <summary>
        /// Pixel position used as the shape's origin by magnetization and drawing, rounded to whole
        /// pixels by UpdateOriginPixel.
        /// </summary>
        private Vector2 originPixel;
        private float pixelsPerUnit;
        private Sprite cannyContoursSprite;
        private Sprite shapeSprite;
        #endregion

        #region Accessors
        public Sprite Source
        {
            get => source;
            set
            {
                if(value != source)
                {
                    source = value;
                    onSourceChanged.Invoke(value);
                }
            }
        }

        public int CannyLowerThreshold
        {
            get => cannyLowerThreshold;
            set
            {
                // Changing a threshold only stores it; the edges are recomputed at the next reset.
                if(value != cannyLowerThreshold)
                {
                    cannyLowerThreshold = value;
                }
            }
        }

        public int CannyUpperThreshold
        {
            get => cannyUpperThreshold;
            set
            {
                if (value != cannyUpperThreshold)
                {
                    cannyUpperThreshold = value;
                }
            }
        }
        #endregion

        #region Functions

        private void OnValidate()
        {
            onSourceChanged.Invoke(source);
            onShapeChanged.Invoke(shape);
            onCannyContoursSpriteChanged.Invoke(cannyContoursSprite);
            onShapeSpriteChanged.Invoke(shapeSprite);
        }

        /// <summary>
        /// Pushes the initial state, mostly null until the first reset, to listeners at startup.
        /// </summary>
        private void Awake()
        {
            OnValidate();
        }

        /// <summary>
        /// Unity also invokes a method with this name in the editor when the component is added or
        /// reset from its menu.
        /// </summary>
        public void Reset()
        {
            DoReset();
            OnShapeChanged();
        }

        /// <summary>
        /// Continues from the current shape and edge state without resetting, so repeated calls
        /// advance the fit step by step.
        /// </summary>
        public void ExecuteMagnetizationIterations(int iterationCount)
        {
            DoApplyMagnetizeIterations(iterationCount);
            OnShapeChanged();
        }

        public void ExecuteFullMagnetizationProcess()
        {
            // The reset must come first: it builds the shape clone, edges, gradients, origin and
            // scale that the iterations read.
            DoReset();
            DoApplyMagnetizeIterations(maxIterations);
            OnShapeChanged();
        }

        private void OnShapeChanged()
        {           
            onShapeChanged.Invoke(shape);
            UpdateShapeSprite();
        }



        private void DoReset()
        {
            ResetShape();
            UpdateEdgesAndNormals();
            UpdateOriginPixel();
            UpdatePixelsPerUnit();
        }

        
        private void ResetShape()
        {
            shape = shapeAsset != null ? shapeAsset.Shape.Clone() : null;
        }
        

        private void UpdateEdgesAndNormals()
        {
            if (source == null)
            {
                edges = null;
                gradients = null;
                UpdateCannyContoursSprite();
                return;
            }

            Texture2D texture = source.texture;
            Rect rect = source.textureRect;

            // In RGB mode a pixel is an edge if any channel marks it, and the gradients are merged
            // channel by channel.
            if (rgb)
            {
                byte[,] r = Pulp.ImageUtils.ToRed(texture, rect);
                byte[,] g = Pulp.ImageUtils.ToGreen(texture, rect);
                byte[,] b = Pulp.ImageUtils.ToBlue(texture, rect);
                Vector2[,] rGradients, gGradients, bGradients;

                bool[,] rEdges = Pulp.ImageUtils.DetectCannyEdges(r, false,
                    blurRadius, (byte)cannyLowerThreshold, (byte)cannyUpperThreshold, false,
                    out rGradients);
                bool[,] gEdges = Pulp.ImageUtils.DetectCannyEdges(g, false,
                    blurRadius, (byte)cannyLowerThreshold, (byte)cannyUpperThreshold, false,
                    out gGradients);
                bool[,] bEdges = Pulp.ImageUtils.DetectCannyEdges(b, false,
                    blurRadius, (byte)cannyLowerThreshold, (byte)cannyUpperThreshold, false,
                    out bGradients);

                int width = r.GetLength(0);
                int height = r.GetLength(1);
                edges = new bool[width, height];
                gradients = new Vector2[width, height];

                for (int x = width - 1; x >= 0; --x)
                {
                    for (int y = height - 1; y >= 0; --y)
                    {
                        edges[x, y] = rEdges[x, y] || gEdges[x, y] || bEdges[x, y];
                        // The blue gradient is folded into the merged red and green one, and each
                        // step aligns signs before summing.
                        gradients[x, y] = CombineGradients(CombineGradients(
                            rGradients[x, y], gGradients[x, y]), bGradients[x, y]);
                    }
                }
            }
            else
            {
                // Non-RGB mode uses a single brightness channel and takes the detector's gradients
                // directly.
                byte[,] luminance = Pulp.ImageUtils.ToBrightness(texture, rect);

                edges = Pulp.ImageUtils.DetectCannyEdges(luminance, false,
                    blurRadius, (byte)cannyLowerThreshold, (byte)cannyUpperThreshold, false,
                    out gradients);
            }

            // Reached on both branches, as is the call on the null path, so the debug sprite
            // follows the current edges.
            UpdateCannyContoursSprite();
        }

        private void UpdateOriginPixel()
        {
            if (edges == null)
            {
                originPixel = Vector2.zero;
                return;
            }

            // Example: a 200×100 edge image with default (0.5, 0.5) gives (100, 50). With edge
            // medians at (140, 30) and lerp factors of 0.5, the origin becomes (120, 40).
            float defaultOriginX = relativeDefaultOrigin.x * edges.GetLength(0);
            float defaultOriginY = relativeDefaultOrigin.y * edges.GetLength(1);

            // Edge pixels weigh 1 and others 0, so the per-axis medians are taken over edge pixels
            // only.
            int medianPointX = Pulp.ImageUtils.GetMedian(edges, 0, e => e ? 1.0f : 0.0f);
            int medianPointY = Pulp.ImageUtils.GetMedian(edges, 1, e => e ? 1.0f : 0.0f);

            float lerpedOriginX = Mathf.LerpUnclamped(defaultOriginX, medianPointX, medianPointOriginLerpFactor.x);
            float lerpedOriginY = Mathf.LerpUnclamped(defaultOriginY, medianPointY, medianPointOriginLerpFactor.y);

            originPixel = new Vector2(Mathf.RoundToInt(lerpedOriginX),
                Mathf.RoundToInt(lerpedOriginY));
        }

        private void UpdatePixelsPerUnit()
        {
            if(edges == null)
            {
                // Without edges, a fallback of 100 pixels per unit is used.
                pixelsPerUnit = 100f;
                return;
            }

            // Example: a 400-pixel-high image with imageHeightInUnits 2 gives 200 pixels per unit.
            pixelsPerUnit = edges.GetLength(1) / imageHeightInUnits;
        }

        private Vector2 CombineGradients(Vector2 g1, Vector2 g2)
        {
            // Opposite gradients along the same edge would cancel when added, so the second is
            // subtracted when they point away from each other. (1, 0) and (-1, 0) have dot -1 and
            // combine to (2, 0) instead of (0, 0).
            return Vector2.Dot(g1, g2) >= 0 ? g1 + g2 : g1 - g2;
        }

        private void DoApplyMagnetizeIterations(int iterations)
        {
            // Moves the cloned shape using the stored edge state. The distance and threshold
            // parameters are in units, while originPixel is in pixels.
            Pulp.ImageUtils.MagnetizeRoundShapeOnContours(
                shape, edges, gradients, originPixel, pixelsPerUnit,
                magnetizeRadius, maxDisplacementStopThreshold, iterations,
                pixelForcesBlendFactor,
                maxConstraintIterationsPerIteration, maxRotationDegreesPerConstraintIteration);
        }

        /// <summary>
        /// Create a sprite out of the edges array, setting the contours and background colors 
        /// </summary>
        private void UpdateCannyContoursSprite()
        {
            if (edges != null)
            {
                Color32 bgColor = cannyContoursSpriteBackgroundColor;
                Color32 contourColor = cannyContoursSpriteContourColor;

                // Edge cells take the contour color and the others the background; the colors are
                // copied to locals that the lambda captures.
                Texture2D texture = Pulp.ImageUtils.CreateTexture(edges, e => e ? contourColor : bgColor, TextureFormat.ARGB32, true, true);

                // Edges are non-null here only right after being computed from a non-null source,
                // so source can be read for the pivot and pixels-per-unit.
                cannyContoursSprite = Sprite.Create(texture,
                    new Rect(0, 0, texture.width, texture.height), Pulp.ImageUtils.GetNormalizedPivot(source), source.pixelsPerUnit);
            }
            else
            {
                cannyContoursSprite = null;
            }

            onCannyContoursSpriteChanged.Invoke(cannyContoursSprite);
        }

        private void UpdateShapeSprite()
        {
            // Both are needed: the edge array sets the canvas size, and the shape is drawn at
            // originPixel using pixelsPerUnit.
            if (shape != null && edges != null)
            {
                int width = edges.GetLength(0);
                int height = edges.GetLength(1);

                Color32[,] array = Pulp.ImageUtils.CreateImage(width, height, shapeSpriteBackgroundColor);

                // Links are drawn before contours, so contours are painted over links where they
                // overlap.
                Pulp.ImageUtils.DrawRoundShapeLinks(array, shape, originPixel, pixelsPerUnit, shapeSpriteLinksColor);
                Pulp.ImageUtils.DrawRoundShapeContours(array, shape, originPixel, pixelsPerUnit, shapeSpriteContourColor);

                Texture2D texture = Pulp.ImageUtils.CreateTexture(array, c => c, TextureFormat.ARGB32, true, true);

                shapeSprite = Sprite.Create(texture,
                    new Rect(0, 0, texture.width, texture.height), Pulp.ImageUtils.GetNormalizedPivot(source), source.pixelsPerUnit);
            }
            else
            {
                shapeSprite = null;
            }

            onShapeSpriteChanged.Invoke(shapeSprite);
        }
        #endregion
    }
}
