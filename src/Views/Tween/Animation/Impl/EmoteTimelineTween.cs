/*
 * Plays an EmotePlayer timeline by setting its main timeline label, then checks at the end of each
 * frame whether it is still playing and runs the completion action once it is not.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class EmoteTimelineTween : AbstractTween
	{
		public string timelineLabel;
		EmotePlayer emotePlayer;
		
		protected override void PlayStart(Action callback)
		{
			if (this.emotePlayer == null) this.emotePlayer = target.GetComponent<EmotePlayer>();
			emotePlayer.mainTimelineLabel = timelineLabel;
			StartCoroutine(MonitorAnimation(timelineLabel, callback));
		}
		
		IEnumerator MonitorAnimation(string timelineLabel, Action callback) {
			while (true)
			{
				if (!emotePlayer.IsTimelinePlaying(timelineLabel)) break;
				yield return new WaitForEndOfFrame();
			}
			callback();
		}
	}
}
