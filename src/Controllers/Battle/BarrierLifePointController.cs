using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Views;					// MyLifePointBarを使用

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// 結界ライフポイントコントローラ
	/// </summary>
	public class BarrierLifePointController : SelririxMonoBehaviour
	{
		public MyLifePointBar slider;						// コントローラにアタッチしたコンポーネント

		private long maxLifePoint;

		public void Start()
		{
			// Start overwrites any inspector-assigned bar with this object's own component;
			// Initialize called before Start would use the earlier reference.
			slider = GetComponent<MyLifePointBar>();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name='maxLifePoint'>
		/// 最大HP  
		/// </param>
		/// <param name="currentLifePoint">
		/// 現在HP
		/// </param>
		public void Initialize(int maxLifePoint, int currentLifePoint)
		{
			this.maxLifePoint = maxLifePoint;
			// The bar's range runs from 0.0 to maxLifePoint, and its current value begins at
			// currentLifePoint.
			slider.Initialize(currentLifePoint, 0.0f, maxLifePoint);
		}

		/// <summary>
		/// ダメージ処理
		/// </summary>
		/// <param name="damage">
		/// ダメージ量
		/// </param>
		/// <param name="enemyMonsterDamagedEffectSecond">
		/// 敵モンスターダメージ演出秒数
		/// </param>
		/// <returns>
		/// The damage.
		/// </returns>
		public IEnumerator DoDamage(long damage, float enemyMonsterDamagedEffectSecond)
		{
			// Steps the bar's effect coroutine inline instead of starting a separate one, so
			// callers that yield on DoDamage wait until the damage animation finishes.
			IEnumerator e = slider.DoDamagedEffect(damage, enemyMonsterDamagedEffectSecond);
			while (e.MoveNext())
			{
				yield return e.Current;
			}
		}

		/// <summary>
		/// 表示.
		/// </summary>
		public void SetVisible()
		{
			slider.gameObject.SetActive(true);
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void SetInvisible()
		{
			slider.gameObject.SetActive(false);
		}

		/// <summary>
		/// 表示かどうか
		/// </summary>
		public bool IsVisible()
		{
			// Uses activeSelf, so this reports the bar's own flag even while a parent object is
			// inactive.
			return slider.gameObject.activeSelf;
		}

		/// <summary>
		/// 残りライフポイントを返す
		/// </summary>
		/// <returns>
		/// The rest life point.
		/// </returns>
		public long RestLifePoint()
		{
			// Truncates toward zero, so a bar value of 12.9 reports 12 remaining life points.
			return (long)slider.currentValue;
		}
	}
}
