/*
 * Drives the gacha root stone through three phases. Initialize picks the sprite for the category
 * and prepares hidden child stones. RenderIdling adds a halo and bobs the stone, and RenderBreak
 * plays the break and then calls back. RenderIdling must run before RenderBreak, because the break
 * reads the halo object that RenderIdling creates. The break shrinks the stone and adds a flash.
 * It then either fades the stone with a stars burst or pops each child stone in turn, chosen by
 * stoneCount.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.GachaDirector;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.GachaDirector {
	public class RootStoneController : Selririx.Framework.SelririxMonoBehaviour {

		public Sprite sprite;
		public Sprite freeSprite;

		public GameObject haloEffectPrefab;
		public GameObject haloEffectPrefab2;
		public GameObject freeHaloEffectPrefab;
		public GameObject middleFlashEffectPrefab;
		public GameObject smallFlashEffectPrefab;
		public GameObject starsEffectPrefab;
		public GameObject freeStarsEffectPrefab;

		public Material stoneMaterial;

		public List<GameObject> childStones;

		private SpriteRenderer spriteRenderer;
		private Moefan.Views.Tween.Player.Impl.BasicTweenPlayer tweenPlayer;

		private GameObject haloEffectObj;

		private GachaDirectionController.DirectionProperty directionProperty;

		void Awake() {
			spriteRenderer = GetComponent<SpriteRenderer>();
			tweenPlayer = GetComponent<Moefan.Views.Tween.Player.Impl.BasicTweenPlayer>();
		}

		public void Initialize(GachaDirectionController.DirectionProperty directionProperty) {
			this.directionProperty = directionProperty;

			var _sprite = DesignStoneSprite(this.directionProperty);
			spriteRenderer.sprite = _sprite;
			// Each renderer gets its own copy of stoneMaterial, so changes made through one
			// stone's material do not reach the shared asset or the other stones.
			spriteRenderer.material = new Material(stoneMaterial);

			foreach (var i in childStones) {
				var _spriteRenderer = i.GetComponent<SpriteRenderer>();
				_spriteRenderer.sprite = _sprite;
				_spriteRenderer.material = new Material(stoneMaterial);
				// Children stay hidden until RenderBreakAllCoroutine enables them one at a time.
				_spriteRenderer.enabled = false;
			}
		}

		public void RenderIdling() {
			var haloEffect = DesignHaloEffect(directionProperty);
			haloEffectObj = GameObject.Instantiate(haloEffect) as GameObject;
			gameObject.AppendChild(haloEffectObj, false);

			// MoveUpDown chains MoveUp and MoveDown through callbacks and has no end condition of
			// its own.
			MoveUpDown();
		}

		public void RenderBreak(Action callback) {
			RenderBreakCoroutine(callback);
		}

		private void RenderBreakCoroutine(Action callback) {

			// Every particle system in the halo, the root one included, is set to 20 times speed,
			// so particles already emitted play out quickly after Stop.
			var particleSystem = haloEffectObj.GetComponent<ParticleSystem>();
			particleSystem.playbackSpeed = 20f;
			var particleSystems = haloEffectObj.GetComponentsInChildren<ParticleSystem>();
			foreach (var i in particleSystems) {
				i.playbackSpeed = 20f;
			}
			particleSystem.Stop();

			// Stops whichever tween is running, such as a step of the idle bobbing, before
			// ScaleDown starts.
			tweenPlayer.StopCurrent();

			tweenPlayer.Play("ScaleDown", () => {
				var middleFlashEffect = GameObject.Instantiate(middleFlashEffectPrefab) as GameObject;
				gameObject.AppendChild(middleFlashEffect, false);

				// A stoneCount of 0 takes the single path that fades this stone. Any other value
				// animates the childStones list, and the list's length alone sets how many stones
				// pop.
				if (directionProperty.stoneCount == 0) {
					RenderBreakSingle(callback);
				}
				else {
					RenderBreakMultiple(callback);
				}
			});
		}

		// エフェクトが中途で終わるので処理を完了するまで始めない
		// ParticleSystemは終了判定が取れないため
		private void RenderBreakSingle(Action callback) {
			tweenPlayer.Play("FadeOut", () => {
				AudioManager.PlayForSE(SEKey.GachaSE1);

				var starsEffect = DesignStarsEffect(directionProperty);

				var starsEffectObj = GameObject.Instantiate(starsEffect) as GameObject;
				gameObject.AppendChild(starsEffectObj, false);

				callback();
			});
		}

		private void RenderBreakMultiple(Action callback) {
			// FadeOut starts without a callback, so the child stones begin popping while the root
			// stone is still fading.
			tweenPlayer.Play("FadeOut");

			StartCoroutine(RenderBreakAllCoroutine(callback));
		}

		private System.Collections.IEnumerator RenderBreakAllCoroutine(Action callback) {
			// Children pop 0.2 s apart, and the callback comes 2 s after the last one starts. With
			// three child stones that is 3 × 0.2 + 2 = 2.6 s. This path uses starsEffectPrefab
			// whatever the category.
			foreach (var i in childStones) {
				var smallFlashEffectObj = GameObject.Instantiate(smallFlashEffectPrefab) as GameObject;
				this.gameObject.AppendChild(smallFlashEffectObj, false);

				var _sprite = i.GetComponent<SpriteRenderer>();
				_sprite.enabled = true;

				var _tweenPlayer = i.GetComponent<Moefan.Views.Tween.Player.Impl.BasicTweenPlayer>();
				_tweenPlayer.Play("ScaleUp", () => {
					var starsEffect = GameObject.Instantiate(starsEffectPrefab) as GameObject;
					gameObject.AppendChild(starsEffect, false);

					_tweenPlayer.Play("FadeOut", () => {
						_sprite.enabled = false;
						// After its fade the child is hidden and its stars effect is moved under
						// its small flash object.
						smallFlashEffectObj.AppendChild(starsEffect, false);
					});
				});

				yield return new WaitForSeconds(0.2f);
			}

			yield return new WaitForSeconds(2f);

			callback();
		}

		private void MoveUpDown() {
			tweenPlayer.Play("MoveUp", () => {
				tweenPlayer.Play("MoveDown", () => {
					MoveUpDown();
				});
			});
		}

		/// <summary>
		/// Level1 maps to the free halo, Level2 to haloEffectPrefab, and every other category to
		/// haloEffectPrefab2.
		/// </summary>
		private GameObject DesignHaloEffect(GachaDirectionController.DirectionProperty directionProperty) {
			switch (directionProperty.category) {
				case GachaDirectionController.DirectionProperty.Category.Level1:
					return freeHaloEffectPrefab;
				case GachaDirectionController.DirectionProperty.Category.Level2:
					return haloEffectPrefab;
				default:
					return haloEffectPrefab2;
			}
		}

		private GameObject DesignStarsEffect(GachaDirectionController.DirectionProperty directionProperty) {
			var category = directionProperty.category;
			if (category == GachaDirectionController.DirectionProperty.Category.Level1) {
				return freeStarsEffectPrefab;
			}
			return starsEffectPrefab;

		}

		/// <summary>
		/// As in DesignStarsEffect, only Level1 gets the free variant.
		/// </summary>
		private Sprite DesignStoneSprite(GachaDirectionController.DirectionProperty directionProperty) {
			var category = directionProperty.category;
			if (category == GachaDirectionController.DirectionProperty.Category.Level1) {
				return freeSprite;
			}
			return sprite;
		}

	}


}
