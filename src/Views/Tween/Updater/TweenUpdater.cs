// Rewritten from its callers: steps a value from 0 to 1 over a time on the engine clock, for tweens and bars.
using System;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Updater
{
	public static class TweenUpdater
	{
		/// <summary>
		/// Calls update with the elapsed share of time once a frame, from 0 (at once) to 1 (at the end), then complete.
		/// </summary>
		public static IEnumerator Run(float time, Action<float> update, Action complete = null)
		{
			for (float elapsed = 0; elapsed < time; elapsed += Time.deltaTime)
			{
				update(elapsed / time);
				yield return null;
			}
			update(1f);
			if (complete != null) complete();
		}
	}
}
