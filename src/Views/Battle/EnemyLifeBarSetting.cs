/*
 * Narrows an enemy's life bar by a margin chosen from the enemy's size class and a bar status.
 */
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
	public class EnemyLifeBarSetting : SelririxMonoBehaviour
	{
		public enum EnemyLifeBarStatus
		{
			Normal,
			Mini,
			Micro,	// 野良レベルマッチング緩和用
			Nano,	// 野良レベルマッチング緩和用
		}

        public RectTransform lifeRect;

		public void SetSize(EnemyLayoutSetting.EnemySize enemySize, EnemyLifeBarStatus enemyLifeBarStatus)
		{
			float adjustValue = GetEnemyLifeBarSize(enemySize, enemyLifeBarStatus);
			// A sizeDelta x of minus twice the margin makes the rect narrower than the span
			// between its anchors by that margin on each side. For example, XLarge with Mini gives
			// 80, so the bar is 160 units narrower; the height delta stays 0.
			lifeRect.sizeDelta = new Vector2(-adjustValue*2, 0);
		}

		/// <summary>
		/// 各モンスターのサイズに応じたLifeBarのサイズを取得。
		/// </summary>
		/// <returns>The enemy life bar size.</returns>
		/// <param name="enemySize">Enemy size.</param>
		private float GetEnemyLifeBarSize(EnemyLayoutSetting.EnemySize enemySize, EnemyLifeBarStatus enemyLifeBarStatus)
		{
			// Normal gives 0 for every size, as does Small for every status. Large uses 85 for
			// both Micro and Nano, and Middle uses 40 for both.
			if (enemySize == EnemyLayoutSetting.EnemySize.XLarge) {
				if (enemyLifeBarStatus == EnemyLifeBarStatus.Mini) {
					return 80f;
				} else if (enemyLifeBarStatus == EnemyLifeBarStatus.Micro) {
					return 100f;
				} else if (enemyLifeBarStatus == EnemyLifeBarStatus.Nano) {
					return 130f;
				}
			} else if (enemySize == EnemyLayoutSetting.EnemySize.Large) {
				if (enemyLifeBarStatus == EnemyLifeBarStatus.Mini) {
					return 30f;
				} else if (enemyLifeBarStatus == EnemyLifeBarStatus.Micro) {
					return 85f;
				} else if (enemyLifeBarStatus == EnemyLifeBarStatus.Nano) {
					return 85f;
				}
			} else if (enemySize == EnemyLayoutSetting.EnemySize.Middle) {
				if (enemyLifeBarStatus == EnemyLifeBarStatus.Mini) {
					return 20f;
				} else if (enemyLifeBarStatus == EnemyLifeBarStatus.Micro || enemyLifeBarStatus == EnemyLifeBarStatus.Nano) {
					return 40f;
				}
			} else if (enemySize == EnemyLayoutSetting.EnemySize.Small) {
					return 0f;
			}
			
			return 0f;
		}
	}
}
