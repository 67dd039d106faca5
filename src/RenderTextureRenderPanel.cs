/*
 * Renders a camera into a RenderTexture sized to this panel and shows it in the RawImage on the
 * same object. UpdateRenderTextureAndCamera rebuilds the texture when its size or anti-aliasing no
 * longer match, then points the image and camera at it. That happens only while playing and
 * active: on enable, on validation, on anti-aliasing changes, and resizeFramesDelay frames after a
 * rect size change. Disabling hides the image and detaches the camera, and destroying removes a
 * texture made here.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class RenderTextureRenderPanel : RenderPanel {
    /// <summary>
    /// The values are sample counts and are cast straight into RenderTexture.antiAliasing.
    /// </summary>
    public enum AntiAliasingMode {
        None = 1,
        x2 = 2,
        x4 = 4,
        x8 = 8,
    }

    [SerializeField] private RenderTexture renderTexture;
    /// <summary>
    /// Number of frames to wait after a size change before rebuilding; OnValidate keeps it at 0 or
    /// more.
    /// </summary>
    [SerializeField] private int resizeFramesDelay;

    private RawImage image;

    [SerializeField] private AntiAliasingMode antiAliasing = AntiAliasingMode.None;

    [SerializeField] private bool matchScreenResolution = true;

    /// <summary>
    /// A value of -1 means no rebuild is pending; otherwise the value counts down in LateUpdate.
    /// </summary>
    private int framesBeforeResize = -1;

    public override Camera RenderCamera {
        get {
            return renderCamera;
        }
        set {
            // Detaches the old camera and aims the new one at the current texture before the base
            // class stores it.
            if (value != renderCamera) {
                if (renderCamera != null) {
                    renderCamera.targetTexture = null;
                }
                if (value != null) {
                    value.targetTexture = renderTexture;
                }
                base.RenderCamera = value;
            }
        }
    }

    public AntiAliasingMode AntiAliasing {
        get {
            return antiAliasing;
        }
        set {
            if (value != antiAliasing) {
                antiAliasing = value;
                UpdateRenderTextureAndCamera();
            }
        }
    }

    public void SetNoAntialising() {
        AntiAliasing = AntiAliasingMode.None;
    }

    public void Set2xAntialising() {
        AntiAliasing = AntiAliasingMode.x2;
    }

    public void Set4xAntialising() {
        AntiAliasing = AntiAliasingMode.x4;
    }

    public void Set8xAntialising() {
        AntiAliasing = AntiAliasingMode.x8;
    }

    private Vector2 GetExpectedTextureSize() {
        // When matching the screen, the size of UIUtils.ToScreenRect's rect is used; otherwise the
        // rect's local size is used.
        return matchScreenResolution ? UIUtils.ToScreenRect(rectTransform).size : rectTransform.rect.size;
    }

    private void UpdateRenderTextureAndCamera() {
        if (!Application.isPlaying || !isActiveAndEnabled) {
            return;
        }

        // Fetches the transform and image if Awake has not assigned them yet.
        if (ReferenceEquals(image, null)) {
            rectTransform = (RectTransform) transform;
            image = GetComponent<RawImage>();
        }

        var expectedTextureSize = GetExpectedTextureSize();

        // Only an unnamed texture is compared and destroyed, and the textures created below have
        // no name; a named texture assigned in the Inspector is kept as it is.
        if (renderTexture != null && string.IsNullOrEmpty(renderTexture.name)) {
            var loadInNewTexture = !Mathf.Approximately(renderTexture.width, expectedTextureSize.x) ||
                                   !Mathf.Approximately(renderTexture.height, expectedTextureSize.y) ||
                                   renderTexture.antiAliasing != (int) antiAliasing;

            if (loadInNewTexture) {
                Destroy(renderTexture);
                renderTexture = null;
            }
        }

        if (renderTexture == null) {
            // Keeps the texture at least 1x1 when the rect has no area.
            expectedTextureSize.x = Mathf.Max(1, expectedTextureSize.x);
            expectedTextureSize.y = Mathf.Max(1, expectedTextureSize.y);
            // Depth buffer of 24 bits; the anti-aliasing value is set when the texture is made.
            renderTexture = new RenderTexture(Mathf.RoundToInt(expectedTextureSize.x),
                    Mathf.RoundToInt(expectedTextureSize.y), 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default) {
                    antiAliasing = (int) antiAliasing,
            };
        }

        image.texture = renderTexture;

        if (renderCamera != null) {
            renderCamera.targetTexture = renderTexture;
        }
    }

    protected override void Awake() {
        base.Awake();
        image = GetComponent<RawImage>();
    }

    private void OnDestroy() {
        if (renderTexture != null && string.IsNullOrEmpty(renderTexture.name)) {
            Destroy(renderTexture);
        }
    }

    private void OnRectTransformDimensionsChange() {
        // A size change during a countdown does not restart it.
        if (isActiveAndEnabled && (framesBeforeResize < 0)) {
            framesBeforeResize = resizeFramesDelay;
        }
    }

    private void LateUpdate() {
        if (isActiveAndEnabled && (framesBeforeResize >= 0)) {
            framesBeforeResize--;
            // With delay 0 the rebuild happens in the next LateUpdate; with delay 2 it happens in
            // the third.
            if (framesBeforeResize < 0) {
                UpdateRenderTextureAndCamera();
            }
        }
    }

    protected override void OnValidate() {
        resizeFramesDelay = Mathf.Max(0, resizeFramesDelay);
        UpdateRenderTextureAndCamera();
        base.OnValidate();
    }

    protected override void OnEnable() {
        base.OnEnable();
        framesBeforeResize = -1;
        UpdateRenderTextureAndCamera();
        // image comes from Awake, which runs before OnEnable.
        image.enabled = true;
    }

    protected override void OnDisable() {
        image.enabled = false;
        if (renderCamera != null) {
            renderCamera.targetTexture = null;
        }

        base.OnDisable();
    }
}
