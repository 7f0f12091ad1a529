/*
 * Scrolls an Image's texture offset over time, at constant speeds from a starting offset.
 */
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;

namespace Selririx.Moefan.Views
{
	public class ImageMaterialOffsetAnimation : SelririxMonoBehaviour
	{
		public float defaultU;
		public float defaultV;
		public float uSpeed;
		public float vSpeed;
		
		
		private Image image;
		private Material newMaterial;
		
		// Use this for initialization
		private void Start ()
		{
			image = GetComponent<Image>();
			// Works on a copy of the Image's material, so scrolling does not change the offset of
			// other images sharing the original.
			newMaterial = new Material(image.material);
			
			SetUV(new Vector2(defaultU,defaultV));
		}
		
		// Update is called once per frame
		private void Update ()
		{
			// Mathf.Repeat wraps the offset into 0 to 1. With defaultU 0.2, uSpeed 0.5 and
			// Time.time 3, the offset is 1.7, which wraps to 0.7.
			float x = Mathf.Repeat (defaultU + (Time.time * uSpeed), 1f);
			float y = Mathf.Repeat (defaultV + (Time.time * vSpeed), 1f);
			
			SetUV(new Vector2(x,y));
			
		}
		
		private void SetUV(Vector2 offset){
			image.material = newMaterial;
			image.material.SetTextureOffset ("_MainTex", offset);
		}
	}
}
