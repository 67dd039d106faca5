/*
 * Sets Unity's global Time.timeScale to the value passed in.
 */
using UnityEngine;

namespace Pulp
{
    public class TimeScaleSetter : MonoBehaviour
    {
        public void SetTimeScale(float value)
        {
            Time.timeScale = value;
        }
    }
}
