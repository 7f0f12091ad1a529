/*
 * Steps through a fixed list of area background ids in either direction, wrapping at both ends,
 * and toggles between "normal" and "boss" mode. Each change destroys the current children of
 * backgroundObject and parents a new background read from QuestResourceManager for the current id
 * and mode.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Background
{
    public class BackgroundCheckController : SelririxMonoBehaviour
    {
        public GameObject backgroundObject;
        private int backgroundIndex;
        /// <summary>
        /// Browsing order; the index starts at 0, so the first background shown is the first id
        /// here.
        /// </summary>
        private long[] backgroundIds = {15, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 99 };
        /// <summary>
        /// This string is passed as-is to ReadAreaBackground.
        /// </summary>
        private string mode = "normal";
        
        private void Start()
        {
            Set();
        }

        public void OnChangeMode()
        {
            if(mode == "normal")
            {
                mode = "boss";
            }
            else
            {
                mode = "normal";
            }

            Set();
        }

        public void Next()
        {
            // Wraps forward: from the last index, 16, Next goes back to 0.
            backgroundIndex += 1;
            if(backgroundIndex >= backgroundIds.Length)
            {
                backgroundIndex = 0;
            }
            Set();
        }

        public void Prev()
        {
            backgroundIndex -= 1;
            if (backgroundIndex < 0)
            {
                // Wraps backward: from index 0, Prev goes to the last index, 16.
                backgroundIndex = backgroundIds.Length - 1;
            }
            Set();
        }

        private void Set()
        {
            long id = backgroundIds[backgroundIndex];

            // Id 0 has no boss background, so mode is switched to normal, and it stays normal for
            // the backgrounds that follow.
            if(id == 0 && mode == "boss")
            {
                Debug.Log("本魔界はboss用ないでー. normal出すでー.");
                mode = "normal";
            }

            foreach (Transform child in backgroundObject.transform)
            {
                // Destroy is deferred to the end of the frame, so the old children still exist
                // briefly alongside the new one.
                Destroy(child.gameObject);
            }

            {
                GameObject newBackgroundObject = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadAreaBackground(id, mode);
                // Passing false keeps the prefab's local position and scale under the new parent.
                newBackgroundObject.transform.SetParent(backgroundObject.transform, false);
            }

        }
    }
}
