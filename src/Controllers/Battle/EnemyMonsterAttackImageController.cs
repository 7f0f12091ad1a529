/*
 * Animates an enemy attack image toward a target. It snaps to its parent's position, then iTween
 * moves it along a three-point path while scaling it 14 times larger over allChangeSecond. After
 * the wait it restores the starting rotation, while position and scale are left where the tweens
 * end.
 */
using Selririx.Framework;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyMonsterAttackImageController : SelririxMonoBehaviour
    {
        public IEnumerator DoAttackEffect(Vector3 targetPosition, float allChangeSecond)
        {
            // 親要素のサイズで攻撃エフェクトージ
            var parentPos = transform.parent.position;
            var parentSize = transform.parent.GetComponent<RectTransform>().sizeDelta;
            Vector3 originPosition = new Vector3(parentPos.x, parentPos.y);
            Quaternion originRotation = transform.rotation;

            // x
            float newPosX = originPosition.x;
            // y
            float newPosY = originPosition.y;
            // The start point keeps the parent's x and y with z set to 0.
            Vector3 newOriginPosition = new Vector3(newPosX, newPosY, 0);
            transform.position = newOriginPosition;

            // The side point is half the parent's width to the left, or to the right when the
            // target lies right of the start; for example, start x 0, width 200 and target x 50
            // give 100.
            float xx = newOriginPosition.x - (parentSize.x / 2f);
            if (targetPosition.x > newPosX)
            {
                xx = newOriginPosition.x + (parentSize.x / 2f);
            }
            // The path ends 200 units above the target.
            float newTargetY = targetPosition.y + 200f;
            Vector3 newTargetPosition = new Vector3(targetPosition.x, newTargetY, targetPosition.z);
            // The path goes up by half the parent's height, out to the side point, then to the
            // raised target, with an ease-in-out curve.
            iTween.MoveTo(gameObject, iTween.Hash("path", new Vector3[] { new Vector3(newOriginPosition.x, newOriginPosition.y + (parentSize.y / 2f), 0), new Vector3(xx, newOriginPosition.y, 0), newTargetPosition }
                , "easetype", iTween.EaseType.easeInOutQuad, "time", allChangeSecond));
            // 縦に伸びる感じ
            Vector3 defaultScale = transform.localScale;
            // x and y grow to 14 times their current scale, and z is set to 1.
            float newX = defaultScale.x * 14.0f;
            float newY = defaultScale.y * 14.0f;
            iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(newX, newY, 1), "includechildren", false, "easetype", iTween.EaseType.easeInQuad, "time", allChangeSecond));
            // Waits the whole tween time before restoring the rotation.
            yield return new WaitForSeconds(allChangeSecond);
            // 初期回転に戻す
            transform.rotation = originRotation;
        }
    }
}
