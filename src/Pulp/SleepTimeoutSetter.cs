/*
 * Exposes Screen.sleepTimeout through public methods, so events can set a given timeout, keep the
 * screen from sleeping, or restore the system setting.
 */
using UnityEngine;

namespace Pulp
{
    public class SleepTimeoutSetter : MonoBehaviour
    {
        public void SetSleepTimeout(int value)
        {
            Screen.sleepTimeout = value;
        }

        public void SetNeverSleep ()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public void SetUseSystemSettings ()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
