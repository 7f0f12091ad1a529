/*
 * Scrolls a one-line Text in a ScrollRect like a marquee when the text is wider than this object's
 * rect. Each frame it moves the content left by scrollSpeed times TimeManager's delta time. Once
 * the text has fully passed, it jumps back to start again from the right edge.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Battle
{
	[RequireComponent(typeof(ScrollRect))]
	public class SkillDescriptionScrollController : SelririxMonoBehaviour
	{
		[SerializeField]
		public float scrollSpeed;

		private ScrollRect scrollRect;
		private RectTransform contentRectTransform;
		private Vector3 defaultPosition;

		// Use this for initialization
		void Start ()
		{
			scrollRect = GetComponent<ScrollRect>();
			contentRectTransform = scrollRect.content;
			// The starting local position is both the anchor for the wrap test and the base for
			// the reset position.
			defaultPosition = contentRectTransform.localPosition;

			scrollRect.content.transform.localPosition = new Vector3(defaultPosition.x, defaultPosition.y, defaultPosition.z);
		}

		// Update is called once per frame
		void Update ()
		{
			Text contentTextComponent = scrollRect.content.GetComponent<Text>();
			if (contentTextComponent.preferredWidth > rectTransform.rect.width) {

				float speed = scrollSpeed * TimeManager.Instance.DeltaTime;

				Vector3 currentPosition = contentRectTransform.localPosition;
				Vector3 toPosition = new Vector3(currentPosition.x - speed, currentPosition.y, currentPosition.z);

				scrollRect.content.transform.localPosition = toPosition;

				// For example, with a default x of 0, a preferredWidth of 300 and a rect width of
				// 200, the content moves left until x drops below -300 and then jumps to x = 200.
				// The test reads the position from before this frame's move.
				if (currentPosition.x < defaultPosition.x - contentTextComponent.preferredWidth) {
					scrollRect.content.transform.localPosition = new Vector3(defaultPosition.x + rectTransform.rect.width, defaultPosition.y, defaultPosition.z);
				}
			}
		}
	}
}
