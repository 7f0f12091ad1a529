/*
 * Animates a treasure image that drops to a target point and then vanishes. Awake copies the
 * inspector defaults into the timing properties, and Initialize sets the sprite and the
 * destination. Drop starts a coroutine that fades in and moves the object over DropTime, then
 * fades it out and enlarges it over DisappearTime, and finally destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common
{
    public class DroppableTreasureController : SelririxMonoBehaviour
    {
        public Image treasureImage;

        public float initialDropTime = 0.6f;
        public float DropTime { get; set; }
        public float initialDisappearTime = 0.4f;
        public float DisappearTime { get; set; }
        /// <summary>
        /// Callers can wait this long for the whole effect to finish: with the defaults it is 0.6 +
        /// 0.4 = 1.0 seconds.
        /// </summary>
        public float TotalTime { get { return DropTime + DisappearTime; } }

        private Vector3 targetPosition;

        public void Awake()
        {
            DropTime = initialDropTime;
            DisappearTime = initialDisappearTime;
        }

        public void Initialize(Sprite treasureImage, Vector3 targetPosition)
        {
            this.treasureImage.overrideSprite = treasureImage;
            // Initialize must run before Drop, because DoDrop moves the object toward this stored
            // position.
            this.targetPosition = targetPosition;
        }
        
        public void Drop()
        {
            StartCoroutine(DoDrop());
        }

        public IEnumerator DoDrop()
        {
            iTween.FadeFrom(gameObject, iTween.Hash("alpha", 1.0f, "amount", 0.0f, "time", DropTime, "eastype", iTween.EaseType.easeOutExpo));
            iTween.MoveTo(gameObject, iTween.Hash("position", targetPosition, "time", DropTime, "eastype", iTween.EaseType.easeOutExpo));
            yield return new WaitForSeconds(DropTime);

            iTween.FadeTo(gameObject, iTween.Hash("alpha", 0.0f, "time", DisappearTime, "eastype", iTween.EaseType.easeOutExpo));
            iTween.ScaleTo(gameObject, iTween.Hash("x", 1.4f, "y", 1.4f, "time", DisappearTime, "eastype", iTween.EaseType.easeInExpo));
            yield return new WaitForSeconds(DisappearTime);

            Destroy(gameObject);
        }
    }
}
