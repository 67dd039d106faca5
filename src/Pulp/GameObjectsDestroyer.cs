using UnityEngine;

namespace Pulp
{
    /// <summary>
    /// Component that contains methods to help destroying game objects
    /// </summary>
    public class GameObjectsDestroyer : MonoBehaviour
    {
        /// <summary>
        /// The null check lets UnityEvents call this with an empty target. Destroy is deferred
        /// until the end of the current frame.
        /// </summary>
        public void DestroyGameObject(GameObject go)
        {
            if (go != null)
            {
                Destroy(go);
            }
        }

        public void DestroyGameObject(Component c)
        {
            if (c != null)
            {
                DestroyGameObject(c.gameObject);
            }
        }
    }
}
