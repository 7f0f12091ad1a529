// Rewritten from its callers: moves the object's local position from where it stood when play began to position, along the curve (0 start, 1 end).
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class VectorMoveToTween : AbstractCurveTween
	{
		public Vector3 position;
		Vector3 startPosition;

		protected override void InitPlay()
		{
			startPosition = target.transform.localPosition;
		}

		protected override void ApplyAnimation(float curveValue)
		{
			target.transform.localPosition = startPosition + (position - startPosition) * curveValue;
		}
	}
}
