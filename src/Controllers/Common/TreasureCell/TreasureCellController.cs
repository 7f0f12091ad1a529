/*
 * Shows a closed treasure image for a monster, with a sprite chosen by rarity. It plays an opening
 * sequence that reveals a monster cell. Initialize must run first: it stores the monster, makes a
 * per-instance material copy, picks the sprite and positions the images. Open runs a coroutine
 * that shakes the image, spawns a halo with a sound, and creates the monster cell in place of the
 * closed image. For a first-time get it plays the monster-get direction before calling onFinish.
 * Otherwise it waits haloFadeOutWait and then calls onFinish.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Common.TreasureCell
{
	public class TreasureCellController : SelririxMonoBehaviour
	{
		public float shakeMagnitude = 10.0f;
		public float shakeSecond = 0.3f;

		public float afterShakeWait = 0.2f;
		public float haloFadeInWait = 0.5f;
		public float haloFadeOutWait = 0.3f;

		public GameObject closedImageMold;
		public Image closedImage;

		public Sprite normalSprite;
		public Sprite rareSprite;
		public Sprite superRareSprite;

		public GameObject haloEffectPrefab;

		public GameObject userMonsterCellPrefab;
		public GameObject monsterGetDirectorPrefab;
		public Material closedImageMaterial;

		WrappedUserMonster userMonster;
		bool isFirst;
		BasicTweenPlayer tweenPlayer;

		bool initialized;

	    void Awake()
	    {
			closedImage.enabled = false;
		}

		public void Initialize(WrappedUserMonster userMonster, bool isFirst, bool display = true)
		{
			this.userMonster = userMonster;
			this.isFirst = isFirst;

			this.tweenPlayer = GetComponent<BasicTweenPlayer> ();

			// A new material built from the shared one, so changes to this image's material affect
			// only this cell.
			this.closedImage.material = new Material (closedImageMaterial);
			this.closedImage.sprite = SelectSprite (userMonster.Monster.rarity);

			if (!display) {
				this.closedImage.enabled = false;
			} else {
				this.closedImage.enabled = true;
			}

			AdjustImagePosition (base.rectTransform.rect.height);

			this.initialized = true;
		}

		public void FadeIn(Action callback = null)
		{
			this.closedImage.enabled = true;
			this.tweenPlayer.Play("FadeIn", callback);
		}

		public void Open(Action onFinish)
		{
			StartCoroutine (this.OpenCoroutine (onFinish));
		}

		private IEnumerator OpenCoroutine(Action onFinish)
		{
			// Without Initialize, the coroutine ends here and onFinish is never called.
			if (!this.initialized) {
				yield break;
			}

			// The shake runs in its own coroutine. The sequence only waits afterShakeWait, not the
			// full shake time.
			Shake ();

			yield return new WaitForSeconds (afterShakeWait);

			CreateHalo();

			yield return new WaitForSeconds (haloFadeInWait);

			this.CreateUserMonsterCell();

			// Hides the closed image once the monster cell has been added as a child, so the cell
			// is what remains visible.
			this.closedImage.enabled = false;

			if (this.isFirst) {
				this.RenderFirstGet(() => {
					onFinish();
				});
			} else {

				yield return new WaitForSeconds (haloFadeOutWait);

				onFinish();
			}
		}

		private void Shake(Action callback = null)
		{
			this.StartCoroutine (this.ShakeCoroutine (callback));
		}

		private IEnumerator ShakeCoroutine(Action callback)
		{
			iTween.ShakeRotation (this.closedImageMold, iTween.Hash ("z", shakeMagnitude, "time", shakeSecond));
			yield return new WaitForSeconds (shakeSecond);
			if (callback != null) {
				callback();
			}
		}

		private void CreateHalo()
		{
			GameObject obj = Instantiate (haloEffectPrefab);
			this.gameObject.AppendChild (obj);
			AudioManager.PlayForSE (SEKey.BattleResultTreasureOpen);
		}
		
		private void CreateUserMonsterCell()
		{
			GameObject obj = Instantiate (this.userMonsterCellPrefab);
			this.gameObject.AppendChild (obj);

			RectTransform rectTransform = obj.GetComponent<RectTransform>();
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			// The anchors center the new cell on this cell, and it gets the same size.
			rectTransform.sizeDelta = base.rectTransform.sizeDelta;

			UserMonsterCellController controller = obj.GetComponent<UserMonsterCellController> ();
			controller.AutoImageLoad = true;
			controller.InfoType = UserMonsterCellController.Info.Rarity;

			controller.SetMonster (this.userMonster);
			controller.UpdateInfo ();
		}

		void RenderFirstGet(Action callback)
		{
			// The global menu fades out over 0.3 seconds before the direction object is created.
			// That object is destroyed after its Render completes, and then the callback runs.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut (0.3f, () => {
				GameObject obj = Instantiate(this.monsterGetDirectorPrefab);
				MonsterGetDirectionController controller = obj.GetComponent<MonsterGetDirectionController>();
				controller.Initialize(this.userMonster, true, false);
				controller.Render(() => {
					Destroy(obj);
					callback();
				});
			});
		}

		/// <summary>
		/// Example: rarity 5 or 4 gives the super rare sprite, 3 gives the rare sprite, and 2 or
		/// below gives the normal sprite.
		/// </summary>
		Sprite SelectSprite(int rarity)
		{
			if (rarity >= 4) {
				return superRareSprite;
			}
			if (rarity >= 3) {
				return rareSprite;
			}
			return normalSprite;
		}

		/// <summary>
		/// Example with this object at y 0, height 100 and both scales 1: the mold moves to y -100,
		/// and the closed image moves back up to y 0.
		/// </summary>
		void AdjustImagePosition(float height)
		{

			Vector3 position = closedImageMold.transform.position;
			position.y = this.transform.position.y - height * closedImageMold.transform.lossyScale.y;
			this.closedImageMold.transform.position = position;

			position = closedImage.transform.position;
			position.y =  this.closedImageMold.transform.position.y + height * closedImage.transform.lossyScale.y;
			this.closedImage.transform.position = position;
		}

	}
}
