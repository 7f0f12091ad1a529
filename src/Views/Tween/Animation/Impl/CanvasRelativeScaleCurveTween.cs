/*
 * Drives a CanvasRelativeScaler from a curve: with absolute, x and y take the curve value;
 * otherwise the start scale is multiplied by it, and z always keeps its start value. With reset,
 * the start scale is restored when play completes.
 */
using UnityEngine;
using Selririx.Moefan.Views.UI;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class CanvasRelativeScaleCurveTween : AbstractCurveTween
	{
		// 終了時に初期化する
		public bool reset;
		// 絶対値
		public bool absolute;
		
		Vector3 startScale;
		CanvasRelativeScaler scaler;
		
		protected override void InitPlay()
		{
			if (scaler == null) scaler = this.target.GetComponent<CanvasRelativeScaler>();
			
			this.startScale = scaler.RelativeScale;
		}
		
		protected override void CompletePlay()
		{
			if (reset)
			{
				scaler.RelativeScale = startScale;
			}
		}
		
		protected override void ApplyAnimation(float curveValue) 
		{
			if (absolute)
			{
				scaler.RelativeScale = new Vector3(curveValue, curveValue, startScale.z);
			}
			else
			{
				scaler.RelativeScale = new Vector3(startScale.x * curveValue, startScale.y * curveValue, startScale.z);;
			}
		}
	}
}
