/*
 * Plays a one-shot attack pose overlay. Enlarge swaps in the given sprite, shows the object and
 * starts three iTween tweens together that raise it, scale it to 1.6 and fade it out over 0.4
 * seconds. It then waits that same time, hides the object and clears the override, so the Image
 * returns to its base sprite.
 */
using Selririx.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// プレイヤー側のモンスターのオーバーレイ用ポーズ制御用挙動クラス
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class PlayerMonsterAttackPoseController : SelririxMonoBehaviour
    {
        #region 変数定義

        /// <summary>
        /// テクスチャを適用できるコンポーネント
        /// </summary>
        private Image image;

        /// <summary>
        /// 拡大演出の所要時間
        /// </summary>
        private readonly float EnlargingTime = 0.4f;

        /// <summary>
        /// 拡大演出の拡大割合
        /// </summary>
        private readonly float EnlargingScale = 1.6f;

        #endregion 変数定義

        #region MonoBehaviourのメソッド

        /// <summary>
        /// Awake処理
        /// </summary>
        private void Awake()
        {
            // Enlarge writes overrideSprite through this cached reference.
            this.image = GetComponent<Image>();
        }

        #endregion MonoBehaviourのメソッド

        #region publicメソッド

        /// <summary>
        /// 拡大演出の実行
        /// </summary>
        /// <param name="sprite">拡大後のテクスチャ</param>
        public IEnumerator Enlarge(Sprite sprite)
        {
            // 外見を装着時仕様にする
            this.image.overrideSprite = sprite;

            // 表示を出す
            this.gameObject.SetActive(true);

            // The move and the scale share this ease so the rise and the growth stay in step,
            // while the fade uses its own curve.
            iTween.EaseType moveAndScaleEaseType = iTween.EaseType.easeOutQuint;

            // サイズを上に動かしながら拡大させる
            iTween.MoveAdd(this.gameObject, iTween.Hash("y", GetComponent<RectTransform>().sizeDelta.y * this.transform.lossyScale.y * (this.EnlargingScale - 1) / 2, "time", this.EnlargingTime, "easetype", moveAndScaleEaseType));
            // The move above raises the object by half its height growth: for a height of 100 and
            // lossyScale 1, 100 × 1 × (1.6 − 1) / 2 = 30 units.
            iTween.ScaleTo(this.gameObject, iTween.Hash("x", this.EnlargingScale, "y", this.EnlargingScale, "time", this.EnlargingTime, "easetype", moveAndScaleEaseType));
            // Alpha ends at 0, and easeInQuad keeps the pose visible early and fades it faster
            // near the end.
            iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0f, "time", this.EnlargingTime, "easetype", iTween.EaseType.easeInQuad));

            // The wait matches the tween time, so the object is deactivated only after the tweens
            // have run their course.
            yield return new WaitForSeconds(this.EnlargingTime);

            // 表示を隠す
            this.gameObject.SetActive(false);

            // Clearing the override lets the Image fall back to its own sprite for the next call.
            this.image.overrideSprite = null;
        }

        #endregion publicメソッド
    }
}
