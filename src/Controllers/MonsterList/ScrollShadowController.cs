/*
 * Turns two edge shadows on or off from a two-dimensional value. It uses the y component unless
 * horizontal is set.
 */
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class ScrollShadowController : SelririxMonoBehaviour {

		public float minThreshold;
		public Image minShadowImage;
		public float maxThreshold;
		public Image maxShadowImage;
		public bool horizontal;

		public void OnValueChange(Vector2 value) {
			float v = (horizontal == false) ? value.y : value.x;
			// Example: with thresholds 0.01 and 0.99, a value of 0.5 shows both shadows, and a
			// value of 1.0 hides the max shadow.
			if (v >= maxThreshold) {
				maxShadowImage.enabled = false;
			} else {
				maxShadowImage.enabled = true;
			}
			if (v <= minThreshold) {
				minShadowImage.enabled = false;
			} else {
				minShadowImage.enabled = true;
			}
		}
	}
}
