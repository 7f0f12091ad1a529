/*
 * Shows the game-over effect and reports a single click on it. AppearLogo activates the object,
 * resets the click guard and creates the effect; DisppearLogo hides the object and destroys that
 * effect. OnMouseDown raises onMouseDown only for the first click after each AppearLogo.
 */
using System;
using System.Collections;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleGameOverWindowController : SelririxMonoBehaviour
    {
        public GameObject gameOverFxPrefab;
        public float fxSecond = 0f;

        private GameObject gameOverFxObject = null;

        /// <summary>
        /// Starts with an empty handler, so raising the event does not fail when nobody has
        /// subscribed.
        /// </summary>
        public event Action onMouseDown = () => { };

        private bool called = false;

        void Start()
        {
        }

        public IEnumerator AppearLogo()
        {
            this.gameObject.SetActive(true);
            this.called = false;
            this.gameOverFxObject = GameObject.Instantiate(this.gameOverFxPrefab) as GameObject;
            yield return new WaitForSeconds(this.fxSecond);
        }

        public IEnumerator DisppearLogo()
        {
            this.gameObject.SetActive(false);
            if (this.gameOverFxObject != null)
            {
                GameObject.Destroy(this.gameOverFxObject);
            }
            yield return null;
        }

        public void OnMouseDown()
        {
            if (this.called == true)
            {
                return;
            }
            called = true;
            this.onMouseDown();
        }
    }
}
