/*
 * Cross-fades a looping sequence of textures between two Images. The coroutine is run by a caller
 * and never ends on its own.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Selririx.Moefan.Views
{
	public class CrossFadeSpriteAnimation{
		private Image main;
		private Image sub;
		private Texture[] textures;
		private float animationSeconds;
		private float fadeOutStartSeconds;
		private int count;
		
		/// <summary>
		/// target becomes the front image, which fades out. sub is the image behind, which fades
		/// in.
		/// </summary>
		public CrossFadeSpriteAnimation(Image target, Image sub, Texture[] textures, float animationSeconds, float fadeOutStartSeconds){
			this.main = target;
			this.sub = sub;
			this.textures = textures;
			this.animationSeconds = animationSeconds;
			this.fadeOutStartSeconds = fadeOutStartSeconds;
		}
		
		public IEnumerator Animation(){
			var mainMat = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			var subMat = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			main.material = mainMat;
			sub.material = subMat;
			
			while(true){
				// Takes the current texture and the next one, wrapping at the end. With 3 textures
				// the pairs go (0,1), (1,2), (2,0) and then repeat.
				var texture1 = textures[count++];
				if(count >= textures.Length){
					count = 0;
				}
				var texture2 = textures[count];
				
				mainMat.mainTexture = texture1;
				subMat.mainTexture = texture2;
				
				main.color = Color.white;
				sub.color = Color.clear;
				
				float time = 0;
				
				// sub fades in over the whole animationSeconds. main starts fading out only after
				// fadeOutStartSeconds. With animationSeconds 2 and fadeOutStartSeconds 1, at time
				// 1.5 sub alpha is 0.75 and main alpha is 1 - 0.5/1 = 0.5.
				while(time < animationSeconds){
					time += Time.deltaTime;
					float currentFadeInRatio = time / animationSeconds;
					sub.color = new Color(1,1,1,currentFadeInRatio);
					
					if(time >= fadeOutStartSeconds){
						float fadeOutAnimationSeconds = animationSeconds - fadeOutStartSeconds;
						float currentFadeOutRatio = (time - fadeOutStartSeconds) / fadeOutAnimationSeconds;
						
						main.color = new Color(1,1,1,1 - currentFadeOutRatio);
					}
					yield return new WaitForEndOfFrame();
				}
			}
		}
	}
}
