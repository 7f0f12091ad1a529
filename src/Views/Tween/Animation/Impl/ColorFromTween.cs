/*
 * Starts an iTween ColorFrom on the target with the set color, time and ease, and has iTween call
 * ColorToTweenCallback on this object with the completion action.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class ColorFromTween : AbstractTween
	{
		public float time = 0;
		public Color color;
		public iTween.EaseType easeType;

		protected override void PlayStart(Action callback)
		{
			Hashtable hash = new Hashtable();
			hash.Add("color", color);
			hash.Add("time", time);
			hash.Add("easeType", easeType.ToString());
			hash.Add("oncompletetarget", this.gameObject);
			hash.Add("oncomplete", "ColorToTweenCallback");
			hash.Add("oncompleteparams", callback);
			iTween.ColorFrom(target, hash);
		}

		protected void ColorToTweenCallback(Action callback)
		{
			callback();
		}
	}
}
