/*
 * Sets the main texture's x offset on the target renderer's material to the curve value, with y
 * offset 0.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class MaterialOffsetXCurveTween : AbstractCurveTween
	{
		protected override void ApplyAnimation(float curveValue) 
		{
			target.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(curveValue, 0));
		}
	}
}
