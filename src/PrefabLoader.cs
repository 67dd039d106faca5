/*
 * Instantiates the prefab as a child when the scene starts and resets its local position, rotation
 * and scale, so it sits exactly on this object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PrefabLoader : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    // Start is called before the first frame update
    void Start()
    {
        GameObject go = GameObject.Instantiate(prefab, this.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;

    }
}
