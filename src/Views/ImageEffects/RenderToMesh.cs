/*
 * Copies the rendered camera image into a scaled RenderTexture and assigns it as the main texture
 * of another object's material.
 */
using UnityEngine;

using Selririx.Framework;

namespace Selririx.Moefan.Views.ImageEffects
{
	public class RenderToMesh : SelririxMonoBehaviour
	{
		public float textureScale = 1;

		public GameObject target;

		private Material targetMaterial;

		private RenderTexture texture;
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake ()
		{ 

		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start ()
		{
			// Renderer.material returns an instance of the material for this renderer, so the
			// texture change does not affect other users of the shared material.
			targetMaterial = target.GetComponent<Renderer>().material;
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update ()
		{

		}


		public void OnRenderImage(RenderTexture src, RenderTexture dest){
			if(texture == null){
				// Created once at the size of the first frame. For example, a 1920x1080 source
				// with textureScale 0.5 gives 960x540.
				texture = new RenderTexture((int)(src.width * textureScale), (int)(src.height * textureScale), 0);
			}

			RenderTexture.active = texture;
			GL.Clear(true, true, Color.clear);
			Graphics.Blit(src, texture);
			RenderTexture.active = null;

			targetMaterial.SetTexture("_MainTex", texture);
		}
	}
}
