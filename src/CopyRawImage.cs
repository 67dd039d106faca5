/*
 * On every frame, in edit mode too, copies the source RawImage's texture and UV rectangle onto
 * this object's RawImage; with no source nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RawImage))]
public class CopyRawImage : MonoBehaviour {
	public RawImage source;

    private RawImage target;

    private void Awake() {
        target = GetComponent<RawImage>();
    }

    private void Update() {
        if (source == null) {
            return;
        }

        target.texture = source.texture;
        target.uvRect = source.uvRect;
    }
}
