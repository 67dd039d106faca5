using UnityEngine;
using System.IO;
/// <summary>
/// allow to make picture from camera and RT
/// </summary>
public class CameraToPng : MonoBehaviour
{
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {

            EncodeCameraRender();
        }
    }

    public void EncodeCameraRender()
    {
        // Requires the camera to render into a target texture, otherwise the read below fails.
        RenderTexture renderRT = GetComponent<Camera>().targetTexture;
        int widthRT = renderRT.width;
        int heightRT = renderRT.height;

        // ReadPixels reads from the active render texture, so this must come before it.
        RenderTexture.active = renderRT;

        Texture2D screenShot2D = new Texture2D(widthRT, heightRT, TextureFormat.RGBA32, false);


        screenShot2D.ReadPixels(new Rect(0, 0, widthRT, heightRT), 0, 0);
        screenShot2D.Apply();

        var tex = screenShot2D.EncodeToPNG();
        // The PNG bytes are already encoded, so the texture can be destroyed before writing.
        Destroy(screenShot2D);

        // Create a file and write it out to disk
        System.IO.File.WriteAllBytes(Application.dataPath + "/../SavedScreen.png", tex);

        Debug.Log("ScreenShot ok");
    }
}
