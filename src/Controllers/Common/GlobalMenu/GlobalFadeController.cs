/*
 * Drives a fade overlay Image on the same GameObject. FadeOut shows the Image at alpha 0 and plays
 * the tween group "FadeOut". FadeIn shows it at alpha 1, plays "FadeIn" and hides the Image when
 * that finishes. Awake must run first, since it caches the Image, the BasicTweenPlayer and the two
 * tweens found by group name. IsFadeOut records which direction was last requested.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Animation.Impl;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
	public class GlobalFadeController : SelririxMonoBehaviour
	{
		private BasicTweenPlayer tweenPlayer;
		private UIImageAlphaCurveTween fadeInTween;
		private UIImageAlphaCurveTween fadeOutTween;
		private Image image;
	
		public bool IsFadeOut { get; set; }
			
		void Awake()
		{
			image = GetComponent<Image>();
			tweenPlayer = GetComponent<BasicTweenPlayer>();
			fadeInTween = gameObject.FindComponent<UIImageAlphaCurveTween>(c => c.group == "FadeIn");
			fadeOutTween = gameObject.FindComponent<UIImageAlphaCurveTween>(c => c.group == "FadeOut");
			image.color = ChangeAlpha(Color.white, 0f);
			image.enabled = false;
		}
		public void FadeIn(float time, System.Action callback = null)
		{
			// Reuses the image's current RGB, so after FadeOut(time, Color.black) a fade-in starts
			// from opaque black rather than white.
			FadeIn(time, image.color, callback);
		}
				
		public void FadeIn(float time, Color color, System.Action callback = null)
		{
			IsFadeOut = false;
			fadeInTween.time = time;
			image.color = ChangeAlpha(color, 1f);
			image.enabled = true;

			tweenPlayer.StopCurrent();
			tweenPlayer.Play("FadeIn", ()=>{
				image.enabled = false;
				if (callback != null) {
					callback();
				}
			});
		}

		public void FadeOut(float time, System.Action callback = null)
		{
			FadeOut(time, Color.white, callback);
		}

		public void FadeOut(float time, Color color)
		{
			FadeOut(time, color, null);
		}

		public void FadeOut(float time, Color color, System.Action callback)
		{
			IsFadeOut = true;
			fadeOutTween.time = time;
			image.color = ChangeAlpha(color, 0f);
			image.enabled = true;
			// A zero duration skips the tween: the image jumps straight to alpha 1 and the
			// callback runs before FadeOut returns.
			if (Mathf.Approximately(time, 0f))
			{
				tweenPlayer.StopCurrent();
				image.color = ChangeAlpha(color, 1f);
				if (callback != null) {
					callback();
				}
				return;
			}
			
			tweenPlayer.StopCurrent();
			tweenPlayer.Play("FadeOut", ()=>{
				if (callback != null) {
					callback();
				}
			});
		}

		private Color ChangeAlpha(Color color, float alpha)
		{
			var resultColor = color;
			resultColor.a = alpha;
			return resultColor;
		}

		public void FadeReset()
		{
			IsFadeOut = false;
			// Keeps the current RGB at alpha 0 and hides the image, but never calls the tween
			// player, so a running fade is not stopped here.
			this.image.color = ChangeAlpha(this.image.color, 0f);
			this.image.enabled = false;
		}

	}
}
