/*
 * Plays a hit animation on this object's Animator for a fixed span of game time, then hides the
 * object. Initialize must run before DoHit so that there is a controller to copy.
 */
using System.Collections;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterAttackEffectController : SelririxMonoBehaviour
	{
		// エフェクトの名前
		string effectName;
		// ヒットアニメーションのアニメーションコントローラー
		RuntimeAnimatorController runtimeAnimatorController;

		//ヒットエフェクト再生の処理に使う時間
		/// <summary>ヒットエフェクト再生時間</summary>
		float hitAnimatingSpan = 0.2f;

		/// <summary>
		/// Initialize the specified effectName.
		/// </summary>
		/// <param name="effectName">Effect name.</param>
		public void Initialize(string effectName)
		{
			this.effectName = effectName;
			// Only the first call caches the controller; later calls change the effect name but
			// keep the controller read first.
			if (runtimeAnimatorController == null) {
				runtimeAnimatorController = GetComponent<Animator>().runtimeAnimatorController;
			}
		}

		/// <summary>
		/// ヒットアニメーション
		/// </summary>
		public IEnumerator DoHit()
		{
			//自身のコンポーネントを取得
			var animator = GetComponent<Animator>();
			//アニメーションコントロールを取得して新しいアニメーターに入れる
			//（元アニメーターのコントロールは使いまわされているのでリセットして使うため）
			animator.runtimeAnimatorController
				= GameObject.Instantiate(runtimeAnimatorController);
			// The animator is enabled only for the hit span and disabled afterward.
			animator.enabled = true;

			//アニメーションをかける時間のうちコルーチン処理をかけ続ける
			var time = 0.0f;
			// Time is summed from TimeManager's DeltaTime, one step per frame end. With 0.06 per
			// frame, the sums are 0.06, 0.12, 0.18 and 0.24, so the loop ends after 4 frames.
			while (time < hitAnimatingSpan) {
				time += TimeManager.Instance.DeltaTime;
				yield return new WaitForEndOfFrame();
			}
			animator.enabled = false;

			gameObject.SetActive(false);
		}
	}
}
