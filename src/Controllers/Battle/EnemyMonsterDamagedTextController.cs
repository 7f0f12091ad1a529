/*
 * Spawns one floating damage number for a hit and removes it when its tweens end. DoEffect fills
 * the text from a DamageDetail and sets the move, scale and colour tweens to changeSecond. It then
 * plays them, waits that long and destroys the tweened object.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views.Tween;
using Selririx.Moefan.Views.Tween.Animation.Impl;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyMonsterDamagedTextController : SelririxMonoBehaviour
    {
        public GameObject textPrefab;
        public float enhancedSize = 1.0f;

        public IEnumerator DoEffect(DamageDetail damageDetail, float changeSecond)
        {
            var text = Instantiate (textPrefab);
            // Parented two levels up, so the number sits beside this object rather than inside it.
            text.transform.SetParent (transform.parent.parent, false);
            var dt = text.GetComponentInChildren<DamageTextController> ();
            var go = dt.gameObject;
            dt.SetDamage(damageDetail.FinalDamage, damageDetail.IsCritical, damageDetail.IsEnhanceElement, damageDetail.IsWeakElement);
            var player = go.GetComponent<BasicTweenPlayer> ();
            var scale = go.GetComponent<ScaleCurveTween> ();
            var move = go.GetComponent<VectorMoveAddTween> ();
            var colorChange = go.GetComponent<ColorToTween> ();
            move.time = changeSecond;
            // Rises by a sixth of this object's world height over the full duration.
            move.position = new Vector3 (0, this.GetWorldSize ().y / 6);
            // Example with changeSecond 1: an element-advantage hit grows from the current x scale
            // to enhancedSize over 0.5 seconds, while other hits get a single-key curve and keep
            // their scale.
            if (damageDetail.IsEnhanceElement) {
                scale.time = changeSecond / 2;
                scale.curve = new AnimationCurve (
                    new Keyframe (0,transform.localScale.x),
                    new Keyframe (changeSecond / 2, enhancedSize));
            } else {
                scale.time = 0;
                scale.curve = new AnimationCurve (
                    new Keyframe (0,transform.localScale.x));
            }
            colorChange.time = changeSecond;
            player.Play((string)null);
            // Waits the same duration as the move and colour tweens before destroying the object.
            yield return new WaitForSeconds (changeSecond);
            Object.Destroy (go);
        }
    }
}
