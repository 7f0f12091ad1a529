// Rewritten from its callers: sets the alpha of the object's UI Image to the curve value.
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class UIImageAlphaCurveTween : AbstractCurveTween
	{
		Image image;

		protected override void ApplyAnimation(float curveValue)
		{
			if (image == null) image = target.GetComponent<Image>();
			var color = image.color;
			color.a = curveValue;
			image.color = color;
		}
	}
}
