/*
 * Wraps a masking RectTransform and a child Image so callers can set their sizes, sprite,
 * visibility and tint through one component. Initialize sets the mask size and the base sprite,
 * then scales the image so its width equals the mask width while keeping the sprite's proportions.
 * Override sprites swap the displayed picture without replacing the base sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common
{
	public class MaskedImageController : SelririxMonoBehaviour {  
		public RectTransform maskRectTransform;  
		public Image image;
		public Color defaultColor = Color.white;

		public Vector2 MaskSize {
			get {
				return maskRectTransform.sizeDelta;
			}
			set {
				maskRectTransform.sizeDelta = value;
			}
		}

		public Vector2 ImageSize {
			get {
				return image.rectTransform.sizeDelta;
			}
			set {
				image.rectTransform.sizeDelta = value;
			}
		}

		public Sprite ImageSprite {
			get {
				return image.sprite;
			}
			set {
				image.sprite = value;
			}
		}

		public bool IsPreservedAspect {
			get {
				return image.preserveAspect;
			}
			set {
				image.preserveAspect = value;
			}
		}

		public void Initialize(Vector2 maskSize, Sprite imageSprite) {
			MaskSize = maskSize;
			ImageSprite = imageSprite;

			FitCurrentImageWidthForMask();
		}

		/// <summary>
		/// Measures the displayed sprite, which is the override sprite when one is set. For
		/// example, a 200x300 sprite in a mask 100 wide gives an image of 100x150.
		/// </summary>
		public void FitCurrentImageWidthForMask() {
			Rect spriteRect = GetCurrentImageSprite().rect;
			float width = MaskSize.x;
			float height = spriteRect.height * width / spriteRect.width;
			ImageSize = new Vector2(width, height);
			IsPreservedAspect = true;
		}
		
		public void OverrideImageSprite(Sprite sprite) {
			image.overrideSprite = sprite;
		}

		public void RevertImageSprite() {
			image.overrideSprite = null;
		}

		public Sprite GetCurrentImageSprite() {
			if(image.overrideSprite == null) {
				return image.sprite;
			}
			else {
				return image.overrideSprite;
			}
		}

		public void Show() {
			image.enabled = true;
		}

		public void Hide() {
			image.enabled = false;
		}

		public void SetColor(Color color) {
			image.color = color;
		}

		/// <summary>
		/// Restores the default colour set in the inspector, which is white unless changed.
		/// </summary>
		public void ResetColor() {
			image.color = defaultColor;
		}
	}  
}
