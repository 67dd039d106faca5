/*
 * Lets events set the local scale, either one factor on all three axes or a full vector.
 */
using UnityEngine;

namespace Pulp
{
    public class TransformScaleSetter : MonoBehaviour
    {
        public void SetUniformScale(float scale) { transform.localScale = new Vector3(scale, scale, scale); }
        public void SetLocalScale(Vector3 scale) { transform.localScale = scale; }
    }
}
