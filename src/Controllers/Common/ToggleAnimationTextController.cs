/*
 * Alternates two Text labels by crossfading their alpha in an endless loop, when a second
 * non-empty string is given. Initialize resets any earlier state, sets both labels, and shows the
 * first label at full alpha and the second at zero. Render then starts the loop coroutine. With
 * autoPlay, Start does both steps using the inspector strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common
{
	public class ToggleAnimationTextController : SelririxMonoBehaviour
	{
		public Text firstText;
		public Text secondText;
		
		public string first;
		public string second;
		
		public float fadeSeconds = 1.0f;
		public float interval = 1.0f;

		public bool autoPlay;
		
		bool initialized;
		Coroutine coroutine;
		bool hasSecond;

	    void Awake()
	    {
			initialized = false;
			hasSecond = false;
		}

		void Start()
		{	
			if (autoPlay) {
				Initialize (first, second);
				Render ();
			}
		}

		public void Initialize(string first)
		{
			Initialize (first, null);
		}

		public void Initialize(string first, string second)
		{
			Destroy ();
			
			this.first = first;
			this.second = second;

			// Only a non-null, non-empty second string enables alternation. Otherwise Render
			// returns without starting anything.
			if (this.second != null && this.second != string.Empty) {
				hasSecond = true;
			}

			firstText.text = this.first;
			if (hasSecond) {
				secondText.text = second;
			} else {
				secondText.text = string.Empty;
			}

			// A duration of 0 applies the alpha at once, so each Initialize starts from the first
			// label fully shown.
			firstText.CrossFadeAlpha (1.0f, 0.0f, false);
			secondText.CrossFadeAlpha (0.0f, 0.0f, false);

			initialized = true;
		}
		
		/// <summary>
		/// Does nothing before the first Initialize. Otherwise it stops the running loop and clears
		/// both strings and the flags.
		/// </summary>
		private void Destroy()
		{
			if (!initialized) {
				return;
			}
			
			if (coroutine != null) {
				this.StopCoroutine(coroutine);
			}
			
			first = null;
			second = null;
			hasSecond = false;
			initialized = false;
		}
		
		public void Render()
		{
			if (!initialized) {
				return;
			}
			
			if (!hasSecond) {
				return;
			}
			
			coroutine = this.StartCoroutine (RenderCoroutine ());
		}

		/// <summary>
		/// One cycle is: fade to the second label, hold, fade back, hold. With fadeSeconds 1 and
		/// interval 1, a full cycle takes 4 seconds, after an initial 1-second wait.
		/// </summary>
		public IEnumerator RenderCoroutine()
		{
			yield return new WaitForSeconds (interval);

			while (true) {
				firstText.CrossFadeAlpha (0.0f, fadeSeconds, false);
				secondText.CrossFadeAlpha (1.0f, fadeSeconds, false);
				yield return new WaitForSeconds (fadeSeconds);
				yield return new WaitForSeconds (interval);
				firstText.CrossFadeAlpha (1.0f, fadeSeconds, false);
				secondText.CrossFadeAlpha (0.0f, fadeSeconds, false);
				yield return new WaitForSeconds (fadeSeconds);
				yield return new WaitForSeconds (interval);
			}
		}
	}
}
