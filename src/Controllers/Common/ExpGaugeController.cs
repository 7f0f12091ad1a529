/*
 * Animates an experience gauge slider from a starting level and fill ratio to a target level and
 * ratio. Initialize turns the 0–1 rates into whole percent units, sets the slider and works out
 * how many percent units the gauge must travel across all levels. Progress then runs a coroutine
 * that adds a time-based step each frame, wraps at 100 with a level-up callback, and reports how
 * much is left. Skip jumps straight to the target state, and Pause/Resume set a flag the coroutine
 * checks. Initialize must run before Progress, because the coroutine reads the totals it computes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common {
	/// <summary>
	/// 経験値ゲージ用Controller.
	/// </summary>
	public class ExpGaugeController : SelririxMonoBehaviour {

		#region Public Properties

		/// <summary>
		/// 現在のレベル
		/// </summary>
		public int CurrentLevel { get; private set; }
		/// <summary>
		/// 現在のレートを返す.(1.0で100%)
		/// </summary>
		public float CurrentRate {
			get {
				// Percent units are turned back into a 0–1 ratio, so 45 becomes 0.45.
				return (currentRateLong / 100f);
			}
		}

        #endregion

		#region Fields

		public Slider slider;

		// レベルアップ前の経験値比率
		private long beforeRateLong;
		// レベルアップ後の経験値比率
		private long afterRateLong;
		// レベルアップ前のレベル
		private int beforeLevel = 0;
		// レベルアップ後のレベル
		private int afterLevel = 0;
		// レベルアップ後のレベルが最大値か
		private bool isAfterLevelMax = false;
		// レベルアップに必要な経験値の比率
		private long totalRateLong = 0;
		// レベルアップのコルーチン
		private Coroutine co;
		// レベルアップ時のコールバック
		private Action<int> onLevelUp;
		// レベルアップ終了時のコールバック
		private Action onFinish;
		// 一時停止
		private bool isPause = false;
		// 現在の経験値比率
		private long currentRateLong;

		#endregion

		#region Public Methods

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="beforeRate">レベルアップ前の経験値比率(1.0で100%)</param>
		/// <param name="afterRate">レベルアップ後の経験値比率(1.0で100%)</param>
		/// <param name="beforeLevel">レベルアップ前のレベル</param>
		/// <param name="afterLevel">レベルアップ後のレベル</param>
		/// <param name="isAfterLevelMax">レベルアップ後のレベルが最大値か</param>
		public void Initialize(float beforeRate, float afterRate, int beforeLevel, int afterLevel, bool isAfterLevelMax) {
			// The cast truncates to whole percent, so 0.456 becomes 45 and anything below one
			// percent is dropped.
			this.beforeRateLong = (long)(beforeRate * 100);
			this.afterRateLong = (long)(afterRate * 100);
			this.beforeLevel = beforeLevel;
			this.afterLevel = afterLevel;
			this.isAfterLevelMax = isAfterLevelMax;

			this.CurrentLevel = beforeLevel;
			this.currentRateLong = beforeRateLong;	

			this.InitializeSlider ();
			this.ApplySliderValue ();

			int levelDiff = afterLevel - beforeLevel;

			if (levelDiff == 0) {
				// With no level change only the difference is travelled; if afterRate is below
				// beforeRate this is negative and DoProgress's loop ends at once.
				this.totalRateLong = afterRateLong - beforeRateLong;
			} else {
				// Rest of the first level, full middle levels, then the part of the last level:
				// level 3 at 40 to level 5 at 20 gives 100 + 60 + 20 = 180.
				this.totalRateLong = ((levelDiff - 1) * 100) + (100 - beforeRateLong) + afterRateLong;
			}
		}

		private void InitializeSlider() {
			this.slider.minValue = 0f;
			this.slider.maxValue = 1f;
			this.slider.value = 0f;
		}

		private void ApplySliderValue() {
			// At the final level, when that level is the maximum, the gauge is drawn full whatever
			// the rate.
			if (this.CurrentLevel == this.afterLevel && this.isAfterLevelMax) {
				this.slider.value = 1f;
			} else {
				this.slider.value = this.CurrentRate;
			}
		}

		/// <summary>
		/// 経験値をプログレスさせる. 
		/// </summary>
		/// <param name="levelUpSeconds">レベルアップ総時間</param>
		/// <param name="onProgress">Tweenさせるため(0.0~1.0の値を進行率に関わらず1から出す)</param>
		/// <param name="onLevelUp">レベルアップ時のコールバック</param>
		/// <param name="onFinish">レベルアップ終了時のコールバック</param>
		public void Progress(float levelUpSeconds, Action<float> onProgress, Action<int> onLevelUp, Action onFinish) {
			this.onLevelUp = onLevelUp;
			this.onFinish = onFinish;

			this.isPause = false;

			// The callbacks are kept in fields so Skip can still call them after stopping this
			// coroutine.
			this.co = StartCoroutine(this.DoProgress(levelUpSeconds, onProgress));
		}

		private IEnumerator DoProgress(float levelUpSeconds, Action<float> onProgress) {
			// Reporting 1 first lets the caller's tween start from "everything remaining".
			onProgress.Invoke(1);

			// 増減値が小さくなりすぎると誤差が出るので大きい値で計算する 
			long totalAddedRateLong = 0;

			while (totalAddedRateLong < this.totalRateLong) {
				if (this.isPause) {
					yield return new WaitForEndOfFrame();
					continue;
				}

				// The step is this frame's share of levelUpSeconds in percent units: deltaTime
				// 0.016 with 2 seconds gives 0.8, which truncates to 0 and is raised to 1, so each
				// unpaused frame moves at least one unit.
				float addRateFloat = (Time.deltaTime / levelUpSeconds) * 100f;

				long addRateLong = (long)addRateFloat;
				if (addRateLong < 1) {
					addRateLong = 1;
				}

				long previousTotalAddedRateLongg = totalAddedRateLong;

				totalAddedRateLong += addRateLong;

				// The last step is clamped so the total added ends exactly at totalRateLong.
				if (totalAddedRateLong > this.totalRateLong) {
					addRateLong = this.totalRateLong - previousTotalAddedRateLongg;

					totalAddedRateLong = this.totalRateLong;
				}

				this.currentRateLong += addRateLong;

				// 1レベルアップ(経験値ゲージが最後まで貯まっていることが前提)
				if (this.currentRateLong >= 100) {
					this.CurrentLevel++;

					// The new level is passed to onLevelUp before 100 is taken off the rate.
					this.onLevelUp(this.CurrentLevel);

					// レベルアップ分ひく
					this.currentRateLong -= 100;
				}

				// 残りの加算を0.0 ~ 1.0に変換(tweenを1から動かせるため)
				if (totalAddedRateLong >= this.totalRateLong) {
					onProgress.Invoke(0);
				} else {
					// Remaining share of the travel: after 90 of 180 units this reports 0.5.
					onProgress.Invoke(1f - ((float)totalAddedRateLong / (float)this.totalRateLong));
				}

				this.ApplySliderValue();

				yield return new WaitForEndOfFrame();
			}

			// After the loop the slider is set one last time, onFinish runs, and the coroutine
			// handle and callbacks are cleared so a later Skip does nothing.
			this.ApplySliderValue();

			this.onFinish();

			this.co = null;
			this.onLevelUp = null;
			this.onFinish = null;
		}

		/// <summary>
		/// Acts only while the coroutine is running. It reports a level-up once with afterLevel
		/// rather than once per skipped level, sets the final level and rate, and still calls
		/// onFinish.
		/// </summary>
		public void Skip() {
			if (this.co != null) {
				this.StopCoroutine(this.co);
				this.co = null;
				
				if (this.onLevelUp != null && this.CurrentLevel != this.afterLevel) {
					this.onLevelUp(this.afterLevel);
				}

				this.CurrentLevel = this.afterLevel;
				this.currentRateLong = this.afterRateLong;

				this.ApplySliderValue();

				if (this.onFinish != null) {
					this.onFinish();
				}
			}
		}

		/// <summary>
		/// While paused, the coroutine keeps yielding each frame without adding experience.
		/// </summary>
		public void Pause() {
			this.isPause = true;
		}

		public void Resume() {
			this.isPause = false;
		}
		#endregion
	}
}
