/*
 * Plays a transformation overlay for one result cell. After the shared dummy background fades in,
 * it shows a charge effect, a sound and a flash, swaps the before sprite for the after sprite, and
 * fades back out. Initialize must run first, since it fetches the Image the other methods use.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;

namespace Selririx.Moefan.Controllers.GachaResult {
	public class GachaResultDummyMonsterCellController : SelririxMonoBehaviour {

		public GameObject flashEffectPrefab;
		public GameObject chargeEffectPrefab;

		private Sprite		beforeSprite;
		private Sprite		afterSprite;
		private UnityEngine.UI.Image image;
		private BasicTweenPlayer	dummyBackgroundTweenPlayer;

		public void Initialize(BasicTweenPlayer dummyBackgroundTweenPlayer) {
			this.image = this.GetComponent<UnityEngine.UI.Image>();
			this.dummyBackgroundTweenPlayer = dummyBackgroundTweenPlayer;
			this.image.enabled = false;
		}

		public void SetSprites(Sprite beforeSprite, Sprite afterSprite) {
			this.beforeSprite = beforeSprite;
			this.afterSprite = afterSprite;
			this.image.sprite = this.beforeSprite;
		}

		public void RenderTransform(Action onChange, Action onFinish) {
			StartCoroutine(RenderTransformCoroutine(onChange, onFinish));
		}

		private IEnumerator RenderTransformCoroutine(Action onChange, Action onFinish) {
			this.image.enabled = true;

			// The FadeIn callback clears wait, and the loop polls it once per frame, so the
			// sequence resumes only after the fade has ended.
			var wait = true;
			this.dummyBackgroundTweenPlayer.Play("FadeIn", () => {
				wait = false;
			});

			while (wait) {
				yield return new WaitForEndOfFrame();
			}
			// The fixed waits add up to 0.5 + 0.5 + 0.2 + 1.5 = 2.7 s on top of the two background
			// fades.
			yield return new WaitForSeconds(0.5f);

			RenderCharge();

			yield return new WaitForSeconds(0.5f);

			AudioManager.PlayForSE(SEKey.EnhancementFinish);

			RenderFlash();

			// タイミング合わせのため
			yield return new WaitForSeconds(0.2f);

			this.image.sprite = this.afterSprite;

			// onChange runs right after the swap, so the caller can change its own image at the
			// same moment.
			onChange.Invoke();

			yield return new WaitForSeconds(1.5f);

			wait = true;
			this.dummyBackgroundTweenPlayer.Play("FadeOut", () => {
				wait = false;
			});

			while (wait) {
				yield return new WaitForEndOfFrame();
			}

			// The image is hidden again before onFinish, so the dummy cell stays invisible between
			// runs.
			this.image.enabled = false;

			onFinish();
		}

		private void RenderCharge() {
			var chargeEffectObj = GameObject.Instantiate(chargeEffectPrefab) as GameObject;
			gameObject.AppendChild(chargeEffectObj, false);
		}

		private void RenderFlash() {
			var flashEffectObj = GameObject.Instantiate(flashEffectPrefab) as GameObject;
			gameObject.AppendChild(flashEffectObj, false);
		}

	}
}
