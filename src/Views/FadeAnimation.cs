/*
 * Fades the object's alpha in from zero or out to zero with iTween, either on Start or when
 * called.
 */
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Views
{
	public class FadeAnimation : SelririxMonoBehaviour {
		/// <summary>
		/// フェードインならばtrue
		/// フェードアウトならfalse
		/// </summary>
		public bool isFadeIn;

		public float intervalSecond = 1f;

		public bool doOnStart = true;

		// Use this for initialization
		private void Start () {
			if(doOnStart){
				StartAnimation();
			}
		}

		public void StartAnimation(){
			DoAnimation(); 
		}

		/// <summary>
		/// アニメーションを停止させる
		/// </summary>
		public void StopAnimation(){
			iTween.Stop(gameObject);
		}

		private void DoAnimation(){
			// FadeFrom animates from alpha 0 up to the current alpha. FadeTo animates from the
			// current alpha down to 0. Both take intervalSecond.
			if(isFadeIn){
				iTween.FadeFrom(gameObject, 0, intervalSecond);
			}else{
				iTween.FadeTo(gameObject, 0, intervalSecond);
			}
		}
	}
}
