// Rewritten from its callers: the base of the tween players; plays a set of AbstractTween components together and calls back once all have ended.
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Animation;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Player
{
	public abstract class AbstractTweenPlayer : SelririxMonoBehaviour
	{
		/// <summary>
		/// A play of the tweens held by AnimationContainer, applied to the player's own object.
		/// </summary>
		public class PlayProperty
		{
			public GameObject AnimationContainer { get; set; }
		}

		// A play that ends starts again instead of calling back, until StopCurrent or loop is cleared.
		public bool loop;

		class Run
		{
			public List<AbstractTween> tweens;
			public Action callback;
			public int remaining;
			public bool stopped;
		}

		Run current;

		/// <summary>
		/// Stops the latest play; its callback is dropped.
		/// </summary>
		public void StopCurrent()
		{
			if (current == null) return;
			current.stopped = true;
			current.tweens.ForEach(t => { if (t != null) t.Stop(); });
			current = null;
		}

		/// <summary>
		/// An earlier play still running goes on and calls back. With no tweens (or an inactive player) the play ends on
		/// the next frame (at once when inactive), so a callback never runs inside the Play call.
		/// </summary>
		protected void PlayTweens(List<AbstractTween> tweens, Action callback)
		{
			var run = new Run { tweens = tweens, callback = callback };
			current = run;
			if (!gameObject.activeInHierarchy)
			{
				Finish(run);
				return;
			}
			// A tween on an inactive object can't run, so it counts as ended.
			var playable = tweens.FindAll(t => t.gameObject.activeInHierarchy);
			run.remaining = playable.Count;
			if (playable.Count == 0)
			{
				StartCoroutine(FinishNextFrame(run));
				return;
			}
			playable.ForEach(t => t.Play(() => { if (--run.remaining == 0) Finish(run); }));
		}

		IEnumerator FinishNextFrame(Run run)
		{
			yield return null;
			Finish(run);
		}

		void Finish(Run run)
		{
			if (run.stopped) return;
			if (loop && run.remaining == 0 && run.tweens.Count > 0 && current == run && gameObject.activeInHierarchy)
			{
				PlayTweens(run.tweens, run.callback);
				return;
			}
			if (current == run) current = null;
			if (run.callback != null) run.callback();
		}
	}
}
