/*
 * Fades each next texture in over the current one on a second Image, then holds before moving on,
 * looping forever as a caller-run coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Selririx.Moefan.Views
{
	public class FadeSpriteAnimation{
		private Image target;

		private Image sub;
		
		private Texture[] textures;

		private float animationSeconds;
		
		private float delaySeconds;

		private int count;

		public FadeSpriteAnimation(Image target, Image sub, Texture[] textures, float animationSeconds, float delaySeconds){
			this.target = target;
			this.sub = sub;
			this.textures = textures;
			this.animationSeconds = animationSeconds;
			this.delaySeconds = delaySeconds;
		}

		public IEnumerator Animation(){
			var mainMat = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));

			var subMat = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));

			target.material = mainMat;

			sub.material = subMat;

			while(true){

				// Pairs the current texture with the next one, wrapping around. With 2 textures
				// the pairs alternate (0,1) and (1,0).
				var texture1 = textures[count++];
				if(count >= textures.Length){
					count = 0;
				}

				var texture2 = textures[count]; 

				mainMat.mainTexture = texture1;
				
				subMat.mainTexture = texture2;

				sub.color = Color.clear;
				
				float time = 0f;
				
				// Only sub changes alpha here, lerping from clear to white over animationSeconds
				// while target stays as set. Once done, it is set to white exactly because the
				// last step can stop short of 1.
				while(time < animationSeconds){
					
					time += Time.deltaTime;
					
					sub.color = Color.Lerp(Color.clear, Color.white, time / animationSeconds);
					
					yield return new WaitForEndOfFrame();
				}
				
				sub.color = Color.white;
				
				// Holds the finished pair for delaySeconds before the next pair replaces both
				// textures.
				yield return new WaitForSeconds(delaySeconds);
			}
		}
	}
}
