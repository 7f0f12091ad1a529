/*
 * Shows an enemy monster's active point on a slider bar found on the same GameObject. Awake caches
 * that slider, so the handlers that push values to it rely on Awake having run first.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Views;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Models.Battle;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// 敵モンスター活性ポイント管理
    /// </summary>
    public class EnemyMonsterActivePointController : SelririxMonoBehaviour
    {
        #region 変数
        
        private BattleMonster monster = null;                       //モンスターデータ
        private MySliderBar slider;                                 //スライダーバー
        #endregion
        
        #region 関数
        
        /// <summary>
        /// Awake関数
        /// </summary>
        void Awake()
        {
            // The MySliderBar must sit on this same GameObject for the handlers below to reach it.
            slider = GetComponent<MySliderBar>();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(BattleMonster monster)
        {
		}

        /// <summary>
        /// 活性ポイントをためたとき
        /// </summary>
        public void OnAddActivePoint(float activePoint)
        {
            // The value is set as an absolute level on the bar, not added to its current value.
            slider.SetValue(activePoint);
        }

        /// <summary>
        /// 活性ポイントを発動したとき
        /// </summary>
        public void OnResetActivePoint(float activePoint)
        {
            // Resetting uses the same absolute set, so the caller passes the value after the
            // reset.
            slider.SetValue(activePoint);
        }

        /// <summary>
        /// 活性ポイントがMaxになったとき
        /// </summary>
        public void OnReachMaxActivePoint()
        {
        }
        #endregion
    }
}
