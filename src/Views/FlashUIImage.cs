/*
 * Flashes an Image by fading its alpha to zero and back in a ping-pong loop until stopped. Start
 * does nothing, so StartAnimation must be called.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Views
{
	[RequireComponent(typeof(Image))]
	public class FlashUIImage : SelririxMonoBehaviour
	{
		public float dealySecond;
		public float intervalSecond = 1f;
		public iTween.EaseType easeType;

		// Use this for initialization
		private void Start ()
		{		
		
		}

		public void StartAnimation(){
			// Each leg of the loop takes intervalSecond, so a full fade out and back lasts twice
			// that.
			iTween.FadeTo(gameObject, iTween.Hash(
				"alpha", 0f,
				"looptype", iTween.LoopType.pingPong,
				"easetype", easeType,
				"time", intervalSecond));
		}

		public void StopAnimation(){
			iTween.Stop(gameObject);
		}
	}
}
