/*
 * Debounces clicks for every SingleIntervalButton at once by using a frame threshold stored in a
 * static field. A click passes only after the threshold frame, and each passing click pushes the
 * threshold 10 frames ahead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Selririx.Moefan.Views.UI
{
    public class SingleIntervalButton : SingleButton
    {
        public static readonly int InitialIntervalFrameCount = 7;

        public static readonly int NextIntervalFrameCount = 10;

        private static int ThresholdFrameCount;

        public SingleIntervalButton()
        {
        }

        public static void UpdateThresholdFrameCountAtSceneStart()
        {
            // Called at scene start so that clicks are ignored for the first 7 frames.
            ThresholdFrameCount = Time.frameCount + InitialIntervalFrameCount;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            int frameCount = Time.frameCount;
            // For example, with a threshold of 107, a click on frame 107 is ignored, while one on
            // frame 108 passes and moves the threshold to 118.
            if (ThresholdFrameCount >= frameCount)
                return;
            ThresholdFrameCount = frameCount + NextIntervalFrameCount;

            base.OnPointerClick(eventData);
        }
    }
}
