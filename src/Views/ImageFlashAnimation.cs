/*
 * Pulses an Image's alpha up and down continuously, reversing direction at 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;

namespace Selririx.Moefan.Views
{
	public class ImageFlashAnimation : SelririxMonoBehaviour
	{
		public float flashSpeed;

		private Image image;

		private bool isFadeOut;
		
		// Use this for initialization
		private void Start ()
		{
			image = GetComponent<Image>();
			isFadeOut = false;
		}
		
		// Update is called once per frame
		private void Update ()
		{
			var currentAlpha = image.color;
		
			var color = currentAlpha;
			
			if(isFadeOut){
				// Alpha changes by flashSpeed/255 per second. For example, flashSpeed 510 gives 2
				// per second, so one full swing takes half a second.
				color.a -= Time.deltaTime * (flashSpeed/255.0f);
			}else{
				color.a += Time.deltaTime * (flashSpeed/255.0f);
			}
			
			
			// Direction flips on the frame the alpha reaches or passes a bound. The value written
			// that frame can lie slightly outside 0 to 1.
			if(color.a <= 0){
				isFadeOut = false;
			}else if(color.a >= 1){
				isFadeOut = true;
			}
			
			image.color = color;
		}
	}
}
