/*
 * Places the object at beforePosition, then bounces it to targetPosition with iTween over
 * boundSecond seconds. Start runs as a coroutine: it waits the same boundSecond and then calls
 * every registered listener. StopAnimation snaps the object to the target but does not end that
 * wait, so the listeners still fire on schedule.
 */
using UnityEngine;

using System;
using System.Collections;
using Selririx.Framework;

namespace Selririx.Moefan.Views
{
	public class BoundUIImage : SelririxMonoBehaviour
	{
		public float boundSecond = 1f;
		public Vector3 beforePosition;
		public Vector3 targetPosition;
		
		private Action animationEndedListener;

		/// <summary>
		/// Start this instance.
		/// </summary>
		private IEnumerator Start()
		{
			gameObject.transform.position = beforePosition;
		
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", targetPosition,
				"easetype", iTween.EaseType.easeOutBounce,
				"time", boundSecond)
			);

			yield return new WaitForSeconds(boundSecond);

			if (animationEndedListener != null){
				animationEndedListener();
			}
		}


		/// <summary>
		/// アニメーションインスタンスが保持するiTweenアニメを停止し、指定の位置に移動する
		/// </summary>
		public void StopAnimation()
		{
			iTween.Stop(gameObject);
			gameObject.transform.position = targetPosition;
		}

		/// <summary>
		/// アニメーション終了リスナを登録
		/// </summary>
		/// <param name="listener">リスナ.</param>
		public void SetAnimationEndedListener(Action listener)
		{
			// Uses += so that listeners accumulate, and every one of them is invoked. A listener
			// added after the wait has finished is never called.
			animationEndedListener += listener;
		}
	}
}
