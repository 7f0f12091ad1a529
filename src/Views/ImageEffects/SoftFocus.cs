/*
 * Passes the camera image through blurMaterial while focus is on, and copies it unchanged
 * otherwise.
 */
using UnityEngine;

using Selririx.Framework;

namespace Selririx.Moefan.Views.ImageEffects {
	public class SoftFocus : SelririxMonoBehaviour
	{
		public Material blurMaterial;

		public bool focus = true;

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start ()
		{
			
		}

		void OnRenderImage (RenderTexture src, RenderTexture dst)
		{
			if(blurMaterial != null && focus){
				Graphics.Blit(src, dst, blurMaterial);
			}else{
				// Blits even when the effect is off, so the camera output still reaches its
				// destination.
				Graphics.Blit(src, dst);
			}
		}

	}
}
