/*
 * Mirrors a player monster's active point onto a slider bar on the same object. The add and reset
 * callbacks both hand the incoming value straight to that slider, so the bar shows whatever value
 * was last reported. Disappear hides the object and then yields once, so it can run as a coroutine
 * step.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views;
using System.Collections;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// プレイヤー側のモンスターのアクティブポイント制御用挙動クラス
    /// </summary>
    public class PlayerMonsterActivePointController : SelririxMonoBehaviour
    {
        #region 変数定義

        /// <summary>
        /// モンスタ―情報
        /// </summary>
        private BattleMonster monster;

        /// <summary>
        /// スライダ―
        /// </summary>
        private MySliderBar slider;

        #endregion 変数定義

        #region MonoBehaviourのメソッド

        /// <summary>
        /// Awake処理
        /// </summary>
        private void Awake()
        {
            // The slider is looked up once and cached, and both value callbacks use it, so the
            // component must be on this object.
            slider = GetComponent<MySliderBar>();
        }

        #endregion MonoBehaviourのメソッド

        #region publicメソッド

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="monster">モンスター</param>
        public void Initialize(BattleMonster monster)
        {
        }

        /// <summary>
        /// アクティブポイント増加時の処理
        /// </summary>
        /// <param name="activePoint">アクティブポイント</param>
        public void OnAddActivePoint(float activePoint)
        {
            // Nothing is clamped or scaled here, and the value goes to the slider as given.
            this.slider.SetValue(activePoint);
        }

        /// <summary>
        /// アクティブポイント消費時（リセット）の処理
        /// </summary>
        /// <param name="activePoint">アクティブポイント</param>
        public void OnResetActivePoint(float activePoint)
        {
            // A reset uses the same path as an add, so passing the post-reset value, such as 0, is
            // enough to redraw the bar.
            this.slider.SetValue(activePoint);
        }

        /// <summary>
        /// アクティブポイント最大時の処理
        /// </summary>
        public void OnReachMaxActivePoint()
        {
        }

        /// <summary>
        /// 自身のビューを消す
        /// </summary>
        public IEnumerator Disappear()
        {
            // 表示を隠す
            this.gameObject.SetActive(false);

            // The object is already hidden before this yield, so a caller that yields on this
            // coroutine resumes after the view is gone.
            yield return null;
        }

        #endregion publicメソッド
    }
}
