/*
 * Drives a Slider from a clamped gauge value and keeps a looping animation running while the value
 * keeps changing, using UniRx streams set up in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Selririx.Framework;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterActiveGaugeController : SelririxMonoBehaviour
	{
		public Slider activeGauge = null;
		public LoopLabel gaugeAnimation = null;

		FloatReactiveProperty activeGaugeValue = new FloatReactiveProperty(0.0f);
		public float ActiveGaugeValue {
			get { return activeGaugeValue.Value; }
			// Clamps into 0 to 1, so 1.3 becomes 1.0 and -0.2 becomes 0.
			set { activeGaugeValue.Value = Mathf.Max(0, Mathf.Min(value, 1.0f)); }
		}

		void Start()
		{
			activeGaugeValue
				.DistinctUntilChanged()
				.Subscribe(v => {
					gaugeAnimation.isAnimated = true;
					activeGauge.value = v;
				});

			// Throttle emits only once 100 ms pass with no new value, so the animation stops after
			// changes settle.
			activeGaugeValue
				.Throttle(System.TimeSpan.FromMilliseconds(100))
				.Subscribe(v => gaugeAnimation.isAnimated = false);
		}
	}
}
