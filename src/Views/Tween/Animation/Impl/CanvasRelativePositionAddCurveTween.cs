/*
 * Animates a CanvasRelativePositioner by adding position times the curve value to the relative
 * position read at play start; position (100, 0) at 0.5 shifts it 50 in x.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class CanvasRelativePositionAddCurveTween : AbstractCurveTween
	{
		public Vector2 position;

		Selririx.Moefan.Views.UI.CanvasRelativePositioner positioner;
		Vector2 startPosition;

		protected override void InitPlay()
		{
			if (positioner == null) positioner = target.GetComponent<Selririx.Moefan.Views.UI.CanvasRelativePositioner>();
			this.startPosition = positioner.relativePosition;
		}
		
		protected override void ApplyAnimation(float curveValue) 
		{
			var tmpPos = position * curveValue;
			positioner.relativePosition = startPosition + tmpPos;
		}
	}
}
