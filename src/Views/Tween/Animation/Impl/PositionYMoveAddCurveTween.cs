/*
 * Places the target at the y read at play start plus positionY times the curve value, in local or
 * world space by isLocal, keeping x and z; positionY 200 at 0.25 puts it 50 from the start.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class PositionYMoveAddCurveTween : AbstractCurveTween
	{
		public float positionY;
		public bool isLocal;
		float startY;
		
		protected override void InitPlay()
		{
			if (isLocal) this.startY = target.transform.localPosition.y;
			else this.startY = target.transform.position.y;
		}
		
		protected override void ApplyAnimation(float curveValue)
		{
			var tmpPosition = positionY * curveValue;
			lock(target)
			{
				if (isLocal) target.transform.localPosition = new Vector3(target.transform.localPosition.x, startY + tmpPosition, target.transform.localPosition.z);
				else target.transform.position = new Vector3(target.transform.position.x, startY + tmpPosition, target.transform.position.z);
			}
		}
	}
}
