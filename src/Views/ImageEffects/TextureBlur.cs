/*
 * Produces a blurred copy of a texture with repeated four-tap blits and assigns it to this
 * renderer's material. Start draws once if autoDraw is set and loads the renderer's own texture.
 * Update redraws every frameSkip frames, but Draw only does work when iterations or blurSpread
 * have changed. The result goes into one RenderTexture that is kept and reused.
 */
using UnityEngine;

using Selririx.Framework;

namespace Selririx.Moefan.Views.ImageEffects
{
	public class TextureBlur : SelririxMonoBehaviour
	{
		public bool autoDraw;

		public int iterations = 3;
		public float blurSpread = 0.6f;

		public int frameSkip = 1;
		private int _frameSkip;
		
		private Texture defaultTexture;

		private RenderTexture renderTexture;

		/// <summary>
		/// The initial values of -1 make the first Draw proceed for any non-negative spread.
		/// </summary>
		private int lastDrawIterations = -1;
		private float lastDrawBlurSpread = -1f;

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
			if(autoDraw) {
				LoadTexture();
				var texture = Draw();
				if(texture != null) GetComponent<Renderer>().material.SetTexture("_MainTex", texture);
			}
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update ()
		{
			// _frameSkip starts at 0, so the first Update draws. With frameSkip 1 every frame is
			// checked, and with frameSkip 3 every third frame is.
			_frameSkip --;

			if(_frameSkip <= 0) {
				var texture = Draw();

				_frameSkip = frameSkip;

				// A null result means nothing was redrawn, so the current texture stays in place.
				if(texture == null) return;
				
				GetComponent<Renderer>().material.SetTexture("_MainTex", texture);
			}
		}

		public void LoadTexture()
		{
			defaultTexture = GetComponent<Renderer>().material.mainTexture;
		}

		public void SetTexture(Texture texture)
		{
			defaultTexture = texture;
		}

		private RenderTexture Draw()
		{
			// Spread is compared after rounding to three decimals, so changes smaller than 0.0005
			// do not trigger a redraw.
			if(System.Math.Round(lastDrawBlurSpread, 3) == System.Math.Round(blurSpread, 3) && lastDrawIterations == iterations){
				return null;
			}

			if(defaultTexture == null) {
				return null;
			}
			
			if(blurSpread < 0){
				return null;
			}
			
			// Blurs at quarter size to keep it cheap. A 512x512 texture is blurred at 128x128.
			var width = defaultTexture.width / 4;
			var height = defaultTexture.height / 4;
			
			var blurMaterial = new Material(Shader.Find("Hidden/BlurEffectConeTap"));
			blurMaterial.hideFlags = HideFlags.DontSave;
			
			RenderTexture tmpRT0 = null;
			
			tmpRT0 = RenderTexture.GetTemporary(width, height, 0);
			
			float off = 1.0f * blurSpread;
			
			Graphics.BlitMultiTap(defaultTexture, tmpRT0, blurMaterial, new Vector2(-off, -off), new Vector2(-off, off), new Vector2( off, off), new Vector2( off, -off));
			
			for (int i = 0; i < iterations; i++)
			{
				var rt0 = RenderTexture.GetTemporary(width, height, 0);
				
				// Each pass spreads its taps wider. With blurSpread 0.6 and 3 iterations, off is
				// 0.6 and the passes use 0.3, 0.9 and 1.5.
				float iterationOffs = (off /2f) + (i * blurSpread);
				Graphics.BlitMultiTap(tmpRT0, rt0, blurMaterial, 
				                      new Vector2( -iterationOffs, -iterationOffs ),
				                      new Vector2(  -iterationOffs, iterationOffs ),
				                      new Vector2( iterationOffs, iterationOffs ),
				                      new Vector2( iterationOffs, -iterationOffs )
				                      );
				
				// Releases the previous temporary after every pass, so only one temporary is held
				// going into the next.
				RenderTexture.ReleaseTemporary(tmpRT0);
				tmpRT0 = rt0;
			}
			
			if(renderTexture == null){
				// Sized from the texture of the first draw and reused afterwards, so the blit
				// scales later textures to that size.
				renderTexture = new RenderTexture((int)defaultTexture.width,(int)defaultTexture.height,0);
			}

			RenderTexture.active = renderTexture;
			GL.Clear(true, true, Color.clear);
			Graphics.Blit(tmpRT0, renderTexture);
			RenderTexture.active = null;
			
			RenderTexture.ReleaseTemporary(tmpRT0);

			// Records the inputs of this draw so that unchanged settings skip the next one.
			lastDrawIterations = iterations;
			lastDrawBlurSpread = blurSpread;
			
			return renderTexture;
		}
	}
}
