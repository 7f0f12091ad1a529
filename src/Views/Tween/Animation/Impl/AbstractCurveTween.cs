// Rewritten from its callers: a tween that feeds the value of an AnimationCurve to ApplyAnimation over time seconds.
using System;
using UnityEngine;
using Selririx.Moefan.Views.Tween.Updater;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	/// <summary>
	/// The curve's own span (first key to last key) is stretched over time, so the last key's value is applied when the
	/// tween ends; time 0 applies it at once.
	/// </summary>
	public abstract class AbstractCurveTween : AbstractTween
	{
		public AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		public float time;

		protected override void PlayStart(Action callback)
		{
			var keys = curve.keys;
			float start = keys.Length > 0 ? keys[0].time : 0;
			float span = keys.Length > 0 ? keys[keys.Length - 1].time - start : 0;
			StartCoroutine(TweenUpdater.Run(time, rate => ApplyAnimation(curve.Evaluate(start + span * rate)), callback));
		}

		protected abstract void ApplyAnimation(float curveValue);
	}
}
