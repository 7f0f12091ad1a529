// Rewritten from its callers: a label that scrolls sideways in a loop, one own width per cycle, while isAnimated is set.
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views
{
	public class LoopLabel : SelririxMonoBehaviour
	{
		public bool isAnimated;
		// 1秒あたりの移動量
		public float speed = 100f;

		Vector2 origin;
		bool hasOrigin;
		float offset;

		void Update()
		{
			if (!isAnimated) return;
			var rt = rectTransform;
			if (!hasOrigin)
			{
				origin = rt.anchoredPosition;
				hasOrigin = true;
			}
			float width = rt.rect.width;
			offset = width > 0 ? Mathf.Repeat(offset + speed * Time.deltaTime, width) : 0;
			rt.anchoredPosition = new Vector2(origin.x - offset, origin.y);
		}
	}
}
