/*
 * Shows an area name, a date spot name framed by ～ marks and an underline, and fades them in and
 * back out through three tween players. Initialize must run first: it fills the texts and hides
 * everything by setting alpha 0 and underline x scale 0. Render then chains the fade-in and the
 * fade-out, and calls its callback once the fade-out completes.
 */
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date
{
	public class DateSpotLogoController : SelririxMonoBehaviour
	{
		//デートスポット確認通知直後のシーン。
		//エリア名、デートスポット名、アンダーラインの表示
		public BasicTweenPlayer areaNameTweenPlayer;
		public BasicTweenPlayer underlineTweenPlayer;
		public BasicTweenPlayer dateSpotNameTweenPlayer;

		public Text areaNameText;
		public Text dateSpotNameText;
		public Image underlineImage;

		/// <summary>
		/// initialized is set only by Initialize. visibility records whether the last completed
		/// tween was a fade-in, so each fade starts only from the opposite state.
		/// </summary>
		private bool initialized;
		private bool visibility;

		private void Awake()
		{
		}

		public void Initialize(string areaName, string dateSpotName)
		{
			areaNameText.text = areaName;
			dateSpotNameText.text = string.Format("～{0}～", dateSpotName);
			areaNameText.color = ToAlphaZero(areaNameText.color);
			dateSpotNameText.color = ToAlphaZero(dateSpotNameText.color);
			underlineImage.transform.localScale = new Vector3(0f, 1f, 1f);
			visibility = false;

			initialized = true;
		}

		private Color ToAlphaZero(Color color)
		{
			Color ret = color;
			ret.a = 0.0f;
			return ret;
		}

		public void Render(System.Action callback)
		{
			StartCoroutine(RenderCoroutine(callback));
		}

		/// <summary>
		/// Polls once per frame until the fade-in callback clears wait, then starts the fade-out
		/// and passes the caller's callback on to it.
		/// </summary>
		private System.Collections.IEnumerator RenderCoroutine(System.Action callback)
		{
			bool wait = true;
			this.FadeIn(() => { wait = false; });

			while (wait)
			{
				yield return new WaitForEndOfFrame();
			}

			this.FadeOut(callback);
		}

		/// <summary>
		/// Returns without calling callback unless Initialize has run and the logo is hidden.
		/// Completion is taken from the date spot name tween alone, because the other two tweens
		/// are started with no callback.
		/// </summary>
		private void FadeIn(System.Action callback)
		{
			if (!initialized || visibility)
			{
				return;
			}

			areaNameTweenPlayer.Play("FadeIn", null);
			underlineTweenPlayer.Play("FadeIn", null);
			dateSpotNameTweenPlayer.Play("FadeIn", () =>
			{
				visibility = true;
				callback();
			});
		}

		private void FadeOut(System.Action callback)
		{
			if (!initialized || !visibility)
			{
				return;
			}

			areaNameTweenPlayer.Play("FadeOut", null);
			underlineTweenPlayer.Play("FadeOut", null);
			dateSpotNameTweenPlayer.Play("FadeOut", () =>
			{
				visibility = false;
				callback();
			});
		}
	}
}
