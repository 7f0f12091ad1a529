/*
 * Places the target at the x read at play start plus positionX times the curve value, in local or
 * world space by isLocal, keeping y and z; positionX 200 at 0.25 puts it 50 from the start.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class PositionXMoveAddCurveTween : AbstractCurveTween
	{
		public float positionX;
		public bool isLocal;
		float startX;
		
		protected override void InitPlay()
		{
			if (isLocal) this.startX = target.transform.localPosition.x;
			else this.startX = target.transform.position.x;
		}
		
		protected override void ApplyAnimation(float curveValue)
		{
			var tmpPosition = positionX * curveValue;
			lock(target)
			{
				if (isLocal) target.transform.localPosition = new Vector3(startX + tmpPosition, target.transform.localPosition.y, target.transform.localPosition.z);
				else target.transform.position = new Vector3(startX + tmpPosition, target.transform.position.y, target.transform.position.z);
			}
		}
	}
}
