/*
 * Shows one gacha result slot: a rarity-coloured card that fades in and, when opened, is replaced
 * by a full monster cell. A slot marked for transformation shows a lower-rarity card first. Its
 * paired dummy cell then reveals the real rarity before the open continues. For first-time
 * monsters the open pauses after onFirstGet and resumes only when Continue is called.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;

namespace Selririx.Moefan.Controllers.GachaResult {
	public class GachaResultMonsterCellController : SelririxMonoBehaviour {

		public Sprite hiSuperRareSprite;
		public Sprite superRareSprite;
		public Sprite rareSprite;
		public Sprite normalSprite;

		public bool IsTransform { get; private set; }

		public WrappedUserMonster	UserMonster {
			get {
				return this.userMonster;
			}
		}

		public GameObject haloEffectPrefab;
		public GameObject userMonsterCellPrefab;

		private WrappedUserMonster	userMonster;
		private bool		isFirst;
		private UnityEngine.UI.Image image;
		private BasicTweenPlayer	tweenPlayer;
		private bool		openWait;

		private GachaResultDummyMonsterCellController dummyCellController;

		private Sprite raritySprite;

		public void Initialize(WrappedUserMonster userMonster, bool isFirst, GachaResultDummyMonsterCellController dummyCellController, BasicTweenPlayer dummyBackgroundTweenPlayer) {
			this.userMonster = userMonster;
			this.isFirst = isFirst;

			this.dummyCellController = dummyCellController;

			this.image = this.GetComponent<UnityEngine.UI.Image>();
			this.tweenPlayer = this.GetComponent<BasicTweenPlayer>();

			this.openWait = false;

			// raritySprite always holds the sprite for the monster's real rarity; SetTransform
			// only changes what is shown.
			this.raritySprite = DesignImage(userMonster.Monster.rarity);

			this.dummyCellController.Initialize(dummyBackgroundTweenPlayer);

			this.image.enabled = false;

			this.image.sprite = this.raritySprite;
		}

		public void SetTransform(int rarity) {
			this.IsTransform = true;

			var transformedSprite = DesignImage(rarity);

			this.image.sprite = transformedSprite;
			// The dummy cell goes from the sprite for the given rarity to the real rarity sprite.
			dummyCellController.SetSprites(transformedSprite, this.raritySprite);
		}

		/// <summary>
		/// Thresholds are checked from the top: 5 or more gives hiSuperRareSprite, 4
		/// superRareSprite, 3 rareSprite, and anything lower normalSprite. A rarity of 2, for
		/// example, shows normalSprite.
		/// </summary>
		private Sprite DesignImage(int rarity) {
			if (rarity >= 5) {
				return hiSuperRareSprite;
			}
			if (rarity >= 4) {
				return superRareSprite;
			}
			if (rarity >= 3) {
				return rareSprite;
			}
			return normalSprite;
		}

		public void FadeIn(Action callback = null) {
			this.image.enabled = true;

			tweenPlayer.Play("FadeIn", callback);
		}

		public void Open(Action onFirstGet, Action onFinish) {
			StartCoroutine(OpenCoroutine(onFirstGet, onFinish));
		}

		private IEnumerator OpenCoroutine(Action onFirstGet, Action onFinish) {
			var transformWait = false;
			if (this.IsTransform) {
				transformWait = true;
				// onChange restores this cell's real rarity sprite at the moment the dummy swaps,
				// and onFinish releases the wait below.
				dummyCellController.RenderTransform(() => {
					this.image.sprite = this.raritySprite;
				}, () => {
					transformWait = false;
				});
			}

			while (transformWait) {
				yield return new WaitForEndOfFrame();
			}

			AudioManager.PlayForSE(SEKey.GachaSE4);

			RenderHalo();

			yield return new WaitForSeconds(0.5f);

			RenderUserMonsterCell();

			// The card image is hidden once the monster cell child has been added.
			this.image.enabled = false;

			//　新規取得モンスター
			if (isFirst) {
				// openWait is set before onFirstGet is called, so a Continue made during that call
				// is not overwritten and the loop below can still end.
				this.openWait = true;
				onFirstGet();
			}

			while (this.openWait) {
				yield return new WaitForEndOfFrame();
			}

			onFinish();
		}

		// 新規取得画面から戻ってくる
		public void Continue() {
			this.openWait = false;
		}

		private void RenderHalo() {

			var haloEffectObj = GameObject.Instantiate(this.haloEffectPrefab)as GameObject;
			gameObject.AppendChild(haloEffectObj, false);
		}

		private void RenderUserMonsterCell() {
			var cellObj = GameObject.Instantiate(this.userMonsterCellPrefab) as GameObject;
			gameObject.AppendChild(cellObj, false);

			var rectTransform = cellObj.GetComponent<RectTransform>();
			// With both anchors at the centre, sizeDelta equals the actual size, so copying this
			// cell's sizeDelta makes the spawned cell match it.
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform.sizeDelta = this.rectTransform.sizeDelta;

			var cell = cellObj.GetComponent<UserMonsterCellController>();
			cell.AutoImageLoad= true;
			cell.InfoType = UserMonsterCellController.Info.Rarity;
			cell.SetMonster(this.userMonster);
			cell.UpdateInfo();
		}
	}
}
