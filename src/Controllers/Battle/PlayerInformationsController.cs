/*
 * Slides the battle information panel below the view with iTween and shows or hides it; each
 * method is a coroutine, so a caller can wait on it.
 */
using System.Collections;
using UnityEngine;
using Selririx.Framework;


namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerInformationsController : SelririxMonoBehaviour
	{
		//戦闘情報が下に下がるまでのアニメーションに使う時間
		private float movingOutDownwardTime = 0.3f;
	
		//戦闘情報を下に下げる
		public IEnumerator MoveOutDownward()
		{
			//座標とサイズを取得して表示しきる座標を計算
			float cameraHalfHeight = Camera.main.orthographicSize;
			// Twice the panel's height in world units. For example, sizeDelta.y 100 and
			// lossyScale.y 0.01 give 2, and with orthographicSize 5 the target y becomes -7.
			float myDoubleHeight = rectTransform.sizeDelta.y * 2 * transform.lossyScale.y;

			iTween.MoveTo(this.gameObject, iTween.Hash(
					"y",(-1 * cameraHalfHeight) - myDoubleHeight ,
					"time",movingOutDownwardTime,
					"easetype",iTween.EaseType.easeOutCubic
				));

			//アニメーションを開始した後、その終了を待つように一呼吸おく
			yield return new WaitForSeconds(movingOutDownwardTime);
		}
		
		public IEnumerator Appear()
		{
			this.gameObject.SetActive(true);
			yield return null;
		}
		
		public IEnumerator Disappear()
		{
			this.gameObject.SetActive(false);
			yield return null;
		}
	}
}
