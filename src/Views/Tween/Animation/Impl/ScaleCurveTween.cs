// Rewritten from its callers: sets the object's local scale on x and y to the curve value; z is kept.
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class ScaleCurveTween : AbstractCurveTween
	{
		protected override void ApplyAnimation(float curveValue)
		{
			target.transform.localScale = new Vector3(curveValue, curveValue, target.transform.localScale.z);
		}
	}
}
