// Rewritten from its callers: moves the object's local position by position times the curve value, from where it stood when play began.
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class VectorMoveAddTween : AbstractCurveTween
	{
		public Vector3 position;
		Vector3 startPosition;

		protected override void InitPlay()
		{
			startPosition = target.transform.localPosition;
		}

		protected override void ApplyAnimation(float curveValue)
		{
			target.transform.localPosition = startPosition + position * curveValue;
		}
	}
}
