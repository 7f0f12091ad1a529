/*
 * Shows a rarity as a row of images, with as many of rarityImages active as the rarity value, and
 * can hide the images or make them blink by fading their alpha. Rarity and Visibility work
 * together through needUpdate. A rarity change is stored at once but drawn only while the mark is
 * visible, and setting it visible draws any pending change.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class RarityMarkController : SelririxMonoBehaviour {
	
		public List<Image> rarityImages;
		
		private int rarity;
		public int Rarity {
			get { return rarity; }
			set {
				if (rarity != value) { needUpdate = true; }
				rarity = value;
				if (Visibility) { UpdateView(); }
			}
		}

		private bool visibility;
		public bool Visibility {
			get { return visibility; }
			set {
				visibility = value;
				if (visibility) {
					UpdateView();
					Show();
				} else {
					Hide();
				}
			}
		}
		
		private void Awake() {
			rarity = 0;
			visibility = false;
			ResetView();
		}
		
		public void StartSwitchFadeAnimation() {
			CrossFadeAlphaForAllImage(1f, 0f);
			StartCoroutine(FadeAnimation());
		}
		
		public void StopSwitchFadeAnimation() {
			StopAllCoroutines();
			CrossFadeAlphaForAllImage(1f, 0f);
		}
		
		/// <summary>
		/// Loops until stopped: it fades to transparent over one second, waits 1.3 seconds, fades
		/// back over one second, then waits again.
		/// </summary>
		private IEnumerator FadeAnimation() {
			while (true) {
				CrossFadeAlphaForAllImage(0f, 1f);
				yield return new WaitForSeconds(1.3f);
				CrossFadeAlphaForAllImage(1f, 1f);
				yield return new WaitForSeconds(1.3f);
			}
		}
		
		private void CrossFadeAlphaForAllImage(float alpha, float seconds) {
			foreach (Image image in rarityImages) {
				image.CrossFadeAlpha(alpha, seconds, true);
			}
		}

		/// <summary>
		/// Hiding changes only the alpha and not SetActive, so the set of active images for the
		/// rarity is kept.
		/// </summary>
		private void Hide() {
			CrossFadeAlphaForAllImage(0f, 0f);
		}

		private void Show() {
			CrossFadeAlphaForAllImage(1f, 0f);
		}

		private bool needUpdate;

		private void UpdateView() {
			if (needUpdate == false) { return; }
			ResetView();
			// Example: rarity 3 activates images 0, 1 and 2 after all of them were switched off.
			// The rarity must not exceed the number of images.
			for (int i = 0; i < rarity; i++) {
				rarityImages[i].gameObject.SetActive(true);
			}
			needUpdate = false;
		}

		private void ResetView() {
			rarityImages.ForEach(v => v.gameObject.SetActive(false));
		}
	}
}
