// Rewritten from its callers: a frame animation that shows textures one after another on an Image.
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Selririx.Moefan.Views
{
	/// <summary>
	/// Shows each texture for intervalSeconds, in order, then waits delaySeconds before the next round; with value set
	/// the image is hidden during that wait. The first round starts after startDelaySeconds.
	/// </summary>
	public class SpriteAnimation{
		private Image target;
		private Texture[] textures;
		private float intervalSeconds;
		private float delaySeconds;
		private bool value;
		private float startDelaySeconds;

		public SpriteAnimation(Image target, Texture[] textures, float intervalSeconds, float delaySeconds = 0f, bool value = false, float startDelaySeconds = 0f){
			this.target = target;
			this.textures = textures;
			this.intervalSeconds = intervalSeconds;
			this.delaySeconds = delaySeconds;
			this.value = value;
			this.startDelaySeconds = startDelaySeconds;
		}

		public IEnumerator Animation(){
			var mat = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			target.material = mat;
			if(textures.Length == 0){
				yield break;
			}
			if(startDelaySeconds > 0){
				yield return new WaitForSeconds(startDelaySeconds);
			}
			while(true){
				foreach(var texture in textures){
					mat.mainTexture = texture;
					yield return new WaitForSeconds(intervalSeconds);
				}
				if(delaySeconds > 0){
					target.enabled = !value;
					yield return new WaitForSeconds(delaySeconds);
					target.enabled = true;
				}
			}
		}
	}
}
