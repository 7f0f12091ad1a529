/*
 * Base for tweens on a GameObject: Awake sets the target to this object and calls Initialize. Play
 * waits the optional delay, calls InitPlay, then calls PlayStart with a completion action. That
 * action runs CompletePlay, clears isPlaying and calls the caller's callback, so subclasses must
 * invoke it when they finish. Stop cancels this component's coroutines without running that
 * action.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Selririx.Moefan.Views.Tween.Animation
{
	public abstract class AbstractTween : Selririx.Framework.SelririxMonoBehaviour
	{
		protected GameObject target;
		public string group;
		public float delay = 0;
		protected bool isPlaying;

		public GameObject Target {
			set {
				target = value;
			}
		}

		void Awake()
		{
			this.Target = gameObject;
			this.Initialize();
		}

		protected virtual void Initialize() {}

		public void Play(Action callback = null)
		{
			Action onComplete = () => {
				CompletePlay();
				isPlaying = false;
				if (callback != null) callback();
			};
			StartCoroutine(PlayDelay(onComplete));
		}

		public virtual void Stop () 
		{
			StopAllCoroutines();
			isPlaying = false;
		}

		IEnumerator PlayDelay(Action callback) {
			if (delay > 0) yield return new WaitForSeconds(delay);
			InitPlay();
			isPlaying = true;
			this.PlayStart(callback);

		}

		protected abstract void PlayStart(Action callback);
		protected virtual void InitPlay() {}
		protected virtual void CompletePlay() {}
	}
}
