// Rewritten from its callers: a life bar with a trailing gauge; damage moves the bar down and leaves the trailing gauge
// behind until FollowDamagedGauge, recovery moves both up.
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Updater;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views
{
	public class MyLifePointBar : SelririxMonoBehaviour
	{
		public Slider lifeGauge;
		public Slider damagedGauge;

		public float currentValue { get; private set; }

		public void Initialize(float currentValue, float minValue, float maxValue)
		{
			lifeGauge.minValue = damagedGauge.minValue = minValue;
			lifeGauge.maxValue = damagedGauge.maxValue = maxValue;
			SetValue(currentValue);
			damagedGauge.value = this.currentValue;
		}

		/// <summary>
		/// Clamped to the bar's range.
		/// </summary>
		public void SetValue(float value)
		{
			currentValue = Mathf.Clamp(value, lifeGauge.minValue, lifeGauge.maxValue);
			lifeGauge.value = currentValue;
		}

		public IEnumerator DoDamagedEffect(float damage, float seconds)
		{
			float from = currentValue;
			yield return TweenUpdater.Run(seconds, rate => SetValue(from - damage * rate));
		}

		public IEnumerator DoRecoveredEffect(float recovered, float seconds)
		{
			float from = currentValue;
			yield return TweenUpdater.Run(seconds, rate => {
				SetValue(from + recovered * rate);
				if (damagedGauge.value < currentValue) damagedGauge.value = currentValue;
			});
		}

		public IEnumerator FollowDamagedGauge(float seconds)
		{
			float from = damagedGauge.value;
			yield return TweenUpdater.Run(seconds, rate => damagedGauge.value = Mathf.Lerp(from, currentValue, rate));
		}
	}
}
