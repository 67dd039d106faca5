/*
 * Turns shadows off for the camera it sits on by zeroing the quality shadow distance before that
 * camera renders and restoring the saved value afterwards.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
[ExecuteInEditMode]
public class DontRenderShadows : MonoBehaviour {

    private float shadowDistance;

	void OnPreRender(){
        shadowDistance = QualitySettings.shadowDistance;
        QualitySettings.shadowDistance = 0f;
	}
	
	void OnPostRender(){
        QualitySettings.shadowDistance = shadowDistance;
	}
}
