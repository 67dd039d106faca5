using UnityEngine;

//
// You need to attach this script on the camera to enable the _CameraDepthTexture
// You can get this texture using Unity Shader in cg_shader like this:
//		sampler2D _CameraDepthTexture;
//		float z = SAMPLE_DEPTH_TEXTURE(_CameraDepthTexture, i.uv);
//
// This script can be reuse in future projects 
//

[RequireComponent(typeof(Camera))]
public class EnableDepthBuffer : MonoBehaviour {

	public bool enable = true;

	/// <summary>
	/// Applied once at Start; changing enable later has no effect.
	/// </summary>
	void Start()
	{
		Set();
	}

	/// <summary>
	/// Activate the DepthBuffer Texture. 
	/// </summary>
	void Set () 
	{
		if (enable) 
		{
			// OR-ing keeps any depth-texture modes already requested by other scripts.
			GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
		}
	}
}
