/*
 * Wraps Unity's global time scale so callers can pause, resume and change game speed, and tracks a
 * real-time frame delta that keeps running while paused. The TimeScale setter remembers the
 * previous scale on every real change, which is what Unpause restores, and OnDestroy sets the
 * scale back to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// TimeManager.
    /// </summary>
    public class TimeManager : SingletonSelririxMonoBehaviour<TimeManager>
    {
        public float DeltaTime { get { return Time.deltaTime; } }
        /// <summary>
        /// Unscaled seconds between the last two Update calls, taken from
        /// Time.realtimeSinceStartup, so it stays non-zero while TimeScale is 0.
        /// </summary>
        public float DeltaTimeNeverPaused { get; private set; }

        public float TimeScale
        {
            get
            {
                return Time.timeScale;
            }
            private set
            {
                // Only a real change overwrites timeScaleBefore, so a repeated pause does not lose
                // the speed to return to; e.g. at scale 2, Accelerate(0) stores 2 and Unpause sets
                // 2 again.
                if (value != Time.timeScale)
                {
                    timeScaleBefore = Time.timeScale;
                }
                Time.timeScale = value;
            }
        }

        public bool IsPaused
        {
            get
            {
                return TimeScale == 0.0f;
            }
        }

        private float timeScaleBefore;
        private float lastRealtimeSinceStartup;


        /// <summary>
        /// 一時停止.
        /// </summary>
        public void Pause()
        {
            if (IsPaused)
            {
                return;
            }
            Accelerate(0.0f);
        }

        /// <summary>
        /// 一時停止解除.
        /// </summary>
        public void Unpause()
        {
            if (!IsPaused)
            {
                return;
            }
            Accelerate(timeScaleBefore);
        }

        /// <summary>
        ///　指定した早さにする.
        /// </summary>
        /// <param name="rate"></param>
        public void Accelerate(float rate)
        {
            TimeScale = rate;
        }

        private void Awake()
        {
            DeltaTimeNeverPaused = 0f;
            // Seeds the real-time reference so the first Update yields the time since Awake, not
            // since startup.
            lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        }

        // Update is called once per frame
        void Update()
        {
            DeltaTimeNeverPaused = Time.realtimeSinceStartup - lastRealtimeSinceStartup;
            lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        }

        private void OnDestroy()
        {
            // Uses Unity's object truth test; resetting to 1 keeps a pause from outliving this
            // manager.
            if (this)
            {
                TimeScale = 1.0f;
            }
        }
    }
}
