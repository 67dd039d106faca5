/*
 * Loads either the scene named by sceneName or the next one in build order, replacing every open
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UiLoadScene : MonoBehaviour {
    public string sceneName;

    public void LoadNext() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1, LoadSceneMode.Single);
    }

    public void Load()
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
        }
}
