/*
 * Controls whether the device screen may sleep: Disable sets Screen.sleepTimeout to NeverSleep,
 * Enable restores the system setting, and each logs the change.
 */
using UnityEngine;
using UnityEngine.Events;
using JsonFx.Json;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common.Device
{
    public class SleepController : SelririxMonoBehaviour
    {
        public SleepController()
        {
        }

        public void Disable()
        {
            Debug.Log("disable sleep");
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public void Enable()
        {
            Debug.Log("enable sleep");
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
